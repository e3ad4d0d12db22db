/*
 * Lets this hero look at the top of a chosen villain deck and put the revealed cards back onto it.
 * Play asks the decision maker to pick a villain still in the game, stores its controller in
 * TurnTakerControllerDeckToReveal, lets the base revealer do the reveal, and then moves whatever
 * sits in that villain's revealed area back onto that villain's deck.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class PrecognitionCardController : DeckRevealerCardController
    {
        public PrecognitionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<TurnTakerController> storedResults = new List<TurnTakerController>();

            // Incapacitated or out-of-game villains are left out of the choice.
            IEnumerator e = this.FindVillainTurnTakerController(this.DecisionMaker, SelectionType.RevealCardsFromDeck, storedResults, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // Must be set before base.Play runs, since that call reveals from this controller's
            // deck.
            this.TurnTakerControllerDeckToReveal = this.GetSelectedTurnTakerController(storedResults);

            //Reveal the top card of a villain deck.
            e = base.Play();

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);

            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            List<Location> locations = new List<Location>();
            // Only the chosen villain's revealed location is cleaned up, and its destination is
            // that same villain's deck.
            locations.Add(this.TurnTakerControllerDeckToReveal.TurnTaker.Revealed);

            //and put it back in any order.
            e = base.CleanupCardsAtLocations(locations, this.TurnTakerControllerDeckToReveal.TurnTaker.Deck, false, true, false, false, false, true);


            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);

            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;

        }
    }
}
