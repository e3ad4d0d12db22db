/*
 * Implements a card that, at the start of every environment turn, destroys every other
 * non-character, non-relic card in play and then destroys itself. The single response coroutine
 * runs the mass destruction to completion before the self-destruction starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class EndOfDaysCardController : CardController
    {
        public EndOfDaysCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The environment controller is looked up once, when triggers are added, and the
            // trigger's predicate compares against that captured instance's turn taker.
            TurnTakerController envTtc = this.GameController.FindEnvironmentTurnTakerController();
            AddStartOfTurnTrigger((TurnTaker tt) => tt == envTtc.TurnTaker, DestroyAllTheThingsResponse, TriggerType.DestroyCard);
        }

        /// <summary>
        /// The card filter excludes this card, so it outlives the sweep and is destroyed separately
        /// afterwards.
        /// </summary>
        IEnumerator DestroyAllTheThingsResponse(PhaseChangeAction phaseChange)
        {
            //"At the start of each environment turn, destroy all non-character, non-relic cards other than this one. Undestroyable cards are not destroyed. Then destroy this card."
            IEnumerator destroyE = this.DestroyCards(DecisionMaker, (Card card) => card.IsInPlay && card != this.Card && !card.IsCharacter && !card.IsRelic, false, null, null, () => !CardWithoutReplacements.IsInPlayAndHasGameText);
            // In Unity mode the engine schedules the coroutine; otherwise ExhaustCoroutine runs it
            // synchronously and one null is yielded, so both paths finish this step before the
            // next.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }

            destroyE = this.DestroyCard(this.Card);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }

            yield break;
        }
    }
}
