/*
 * One-shot card: on play it reveals cards from this deck until one matching c.IsTimePortal
 * appears, puts that card into play, returns anything left in the Revealed location to the deck,
 * and then destroys itself. The three steps run strictly in sequence, each awaited before the next
 * starts.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class TemporalEventCardController : CardController
	{
		
		public TemporalEventCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Reveal cards from the environment deck until a time portal is revealed and put it into play.
			IEnumerator coroutine = this.RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(base.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsTimePortal, "time portal", true, false, null, null), new int?(1), null, true, true, false, false, RevealedCardDisplay.None, false, null, false, false);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Any cards still in the Revealed location are moved back to the deck before the card
			// destroys itself.
			List<Location> locationsToCleanup = new List<Location>();
			locationsToCleanup.Add(base.TurnTaker.Revealed);
			IEnumerator cleanup = this.CleanupCardsAtLocations(locationsToCleanup, base.TurnTaker.Deck, false, true, false, false, false, true);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(cleanup);
			}
			else
			{
				this.GameController.ExhaustCoroutine(cleanup);
				yield return null;
			}
			// Destroying itself last keeps the card in play until the portal and the cleanup have
			// resolved.
			coroutine = this.DestroyCard(this.Card, false, null, null, null, null, null, null);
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
