/*
 * The card takes 1 extra radiant damage. When another vampire is about to be destroyed, it
 * restores that vampire to full HP, cancels the destruction, and then destroys itself in that
 * vampire's place.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class DrudgeFickoCardController : CardController
	{
		public DrudgeFickoCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
			// Excluding Card means its own self-destruction at the end of the response does not
			// fire this trigger again.
			AddTrigger((DestroyCardAction d) => d.CardToDestroy.Card.IsVampire && d.CardToDestroy.Card != Card, CancelDestructionResponse, new TriggerType[] { TriggerType.GainHP, TriggerType.CancelAction }, TriggerTiming.Before);
		}

		private IEnumerator CancelDestructionResponse(DestroyCardAction d)
		{
			// Heals exactly the missing HP: a vampire at 4 of 10 gains 6.
			IEnumerator coroutine = GainHP(d.CardToDestroy.Card, d.CardToDestroy.Card.MaximumHitPoints.Value - d.CardToDestroy.Card.HitPoints.Value);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

			coroutine = CancelAction(d, true, true);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

			// Destroying this card uses up the effect, so only one destruction is prevented.
			coroutine = DestroyCard(Card);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
		}
	}
}
