/*
 * The card takes 1 extra radiant damage. At the end of its owner's turn it hits the hero target
 * with the highest HP with 2 melee damage and then 2 infernal damage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class BloodCountessBathoryCardController : CardController
	{
        public BloodCountessBathoryCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

		public override void AddTriggers()
		{
			// Applies only when this card is the target of radiant damage, so 2 radiant becomes 3.
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealMuchDamageResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealMuchDamageResponse(PhaseChangeAction action)
		{
			// The list order sets the hit order: melee first, then infernal.
			List<DealDamageAction> info = new List<DealDamageAction>();
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 2, DamageType.Melee));
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 2, DamageType.Infernal));
			IEnumerator coroutine = DealMultipleInstancesOfDamageToHighestHP(info, (Card c) => c.IsHero, 1, 1);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
		}
	}
}
