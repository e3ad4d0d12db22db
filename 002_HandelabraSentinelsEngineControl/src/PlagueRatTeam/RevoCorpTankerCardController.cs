/*
 * While in play, lowers damage dealt to the team character by 1 and hits every hero target at the
 * start of this turn taker's turn.
 */
using System.Linq;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class RevoCorpTankerCardController : CardController
	{
		public RevoCorpTankerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override void AddTriggers()
		{
			// Reduce damage dealt to the character by 1
			AddReduceDamageTrigger((Card c) => c == CharacterCard, 1);

			// Deal all hero targets 1 toxic damage
			AddDealDamageAtStartOfTurnTrigger(TurnTaker, Card, (Card c) => c.IsHero, TargetType.All, 1, DamageType.Toxic);
		}
	}
}
