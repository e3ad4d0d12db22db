/*
 * Runs a one-shot effect for this hero. It builds a list of five move destinations and hands the
 * list, in that order, to the engine's reveal-and-move helper. The helper then runs either as a
 * Unity coroutine or is driven to completion on the spot.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class ArcaneCadenceCardController : CardController
    {
        public ArcaneCadenceCardController(Card card, TurnTakerController turnTakerController)
             : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The list is passed to an "Ordered" destinations helper, so the order of these adds
            // is the order it receives. Reordering them changes where revealed cards end up. The
            // deck appears twice, the second time with the extra true flag.
            List<MoveCardDestination> destinations = new List<MoveCardDestination>();
            destinations.Add(new MoveCardDestination(HeroTurnTaker.Hand));
            destinations.Add(new MoveCardDestination(TurnTaker.Deck));
            destinations.Add(new MoveCardDestination(TurnTaker.Deck, true));
            destinations.Add(new MoveCardDestination(TurnTaker.Trash));
            destinations.Add(new MoveCardDestination(TurnTaker.PlayArea));
            IEnumerator cadenceCoroutine = RevealCardsFromDeckToMoveToOrderedDestinations(this.DecisionMaker, this.TurnTaker, destinations, false, true);
            // Under Unity the helper is started and yielded. Otherwise ExhaustCoroutine runs it to
            // the end here, and one null yield keeps this method a valid iterator.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cadenceCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(cadenceCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
