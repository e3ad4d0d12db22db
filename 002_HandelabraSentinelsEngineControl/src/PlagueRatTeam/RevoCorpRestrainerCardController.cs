using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class RevoCorpRestrainerCardController : CardController
	{
		public RevoCorpRestrainerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override void AddTriggers()
		{
			// Reduce damage dealt by the character by 1
			AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1, null, (Card c) => c.IsVillain);
			
			// At the start of this turn, the character regains 5 HP
			AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(CharacterCard, 5), TriggerType.GainHP);
		}
	}
}
