using Handelabra.Sentinels.Engine.Controller;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	/// <summary>
	/// A single clone card; it wounds itself with psychic damage each start of turn and attacks the
	/// highest-HP hero each end of turn.
	/// </summary>
	public class ProletariatCardController : CardController
	{

		public ProletariatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			//At the start of this turn, the character card deals itself 1 Psychic damage.
			AddDealDamageAtStartOfTurnTrigger(TurnTaker, CharacterCard, (Card c) => c == CharacterCard, TargetType.All, 1, DamageType.Psychic);


			//At the end of this turn, this card deals the hero with the highest HP 2 Melee damage.
			AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.HighestHP, 2, DamageType.Melee);
		}
	}
}
