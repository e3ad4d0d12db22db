/*
 * Card controller with a play effect and an end-of-turn effect. On play a hero is selected to
 * discard a card, and only if a discard is recorded is the top card of this deck discarded too. At
 * the end of this deck's turn it deals 2 energy damage to every target, itself included, and then
 * destroys itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class SustainThePortalCardController : CardController
	{
		
		public SustainThePortalCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Passed as storedResults so the selection records the discard actions it performs; an
			// empty list afterwards means nothing was discarded.
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			IEnumerator coroutine = this.SelectHeroToDiscardCard(DecisionMaker, true, true, false, null, null, null, storedResults, null, SelectionType.DiscardCard);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Gates the deck discard on the hero's discard: if no hero card was discarded, this
			// deck is left untouched.
			if (this.DidDiscardCards(storedResults, null))
			{
				coroutine = this.DiscardTopCard(this.TurnTaker.Deck, null, null, null);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield return null;
		}

		public override void AddTriggers()
		{
			// At the end of this deck's turn, deal 2 energy damage to each target, then destroy this card.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageAndDestroyResponse, new TriggerType[]
			{
				TriggerType.DealDamage,
				TriggerType.DestroyCard
			}, null);
		}

		// Deal 2 energy damage to each target, then destroy this card.
		private IEnumerator DealDamageAndDestroyResponse(PhaseChangeAction phaseChange)
		{
			IEnumerator coroutine = this.DealDamage(base.Card, (Card c) => true, 2, DamageType.Energy, false, false, null, null, null, false, null, null, false);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Destroying only after the damage coroutine finishes keeps this card in play as the
			// damage source for the whole damage step.
			coroutine = this.DestroyCard(base.Card, false, null, null, null, null, null, null);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
