/*
 * One-shot card that searches for one instrument card and then offers this hero an optional draw.
 * The constructor registers a display of how many instruments sit in this hero's deck and trash.
 * That display rebuilds its location array through a lambda each time it is evaluated.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class InstrumentalConjurationCardController : CardController
    {
        public InstrumentalConjurationCardController(Card card, TurnTakerController turnTakerController)
             : base(card, turnTakerController)
        {
            // Show the number of instruments in the deck and trash
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() =>
                  new Location[] { TurnTaker.Deck, TurnTaker.Trash }, new LinqCardCriteria((Card c) =>
                  c.IsInstrument, "instrument"));
        }

        public override IEnumerator Play()
        {
            // Search for an instrument
            IEnumerator instrumentCoroutine = SearchForCards(this.HeroTurnTakerController, true, true, 1, 1, new LinqCardCriteria((Card c) => c.IsInstrument, "instrument"), true, false, false, false, null, false, null);
            // You may draw a card
            IEnumerator drawCoroutine = DrawCard(HeroTurnTaker, true);
            // In both branches the search coroutine runs to completion before the draw coroutine
            // starts, so the draw always follows the finished search.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(instrumentCoroutine);
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(instrumentCoroutine);
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
