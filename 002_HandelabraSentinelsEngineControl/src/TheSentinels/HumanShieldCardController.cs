/*
 * While the card is in play, damage aimed at any hero target is redirected to Mainstay whenever
 * Mainstay is active. At the start of this turn taker's own turn, the player may discard two cards
 * to keep the card. Otherwise the card destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class HumanShieldCardController : SentinelCardController
	{
		public HumanShieldCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => Mainstay.IsActive, () => Mainstay.Title + " is active.", () => Mainstay.Title + " is not active.");
		}

		public override void AddTriggers()
		{
			// The condition and the Mainstay lambda are evaluated per damage event, so the
			// redirect stops as soon as Mainstay is no longer active.
			AddRedirectDamageTrigger((DealDamageAction dd) => Mainstay.IsActive && dd.Target.IsHero, () => Mainstay, true);
			AddStartOfTurnTrigger((TurnTaker tt) => TurnTaker == tt, DiscardOrDestroyResponse, new TriggerType[2] { TriggerType.DiscardCard, TriggerType.DestroyCard });
		}

		private IEnumerator DiscardOrDestroyResponse(PhaseChangeAction a)
		{
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			// The discard is optional, so the player can stop early. storedResults records the
			// discards that actually happened.
			IEnumerator coroutine = base.SelectAndDiscardCards(DecisionMaker, 2, optional: true, 0, storedResults);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// Any result other than two successful discards, such as declining or discarding only
			// one card, destroys this card.
			if (!DidDiscardCards(storedResults, 2))
			{
				coroutine = DestroyCard(Card);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			yield break;
		}
	}
}
