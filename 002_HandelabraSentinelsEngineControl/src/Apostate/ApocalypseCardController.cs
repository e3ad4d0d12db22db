/*
 * At the start of the environment's turn, this card destroys every other in-play card that is
 * neither a character nor a relic, then destroys itself. AddTriggers registers the start-of-turn
 * trigger, and the response coroutine runs the two destroy steps in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ApocalypseCardController : CardController
    {
        public ApocalypseCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The environment controller is looked up once, when triggers are added; the lambda
            // compares each starting turn taker against it.
            TurnTakerController environment = GameController.FindEnvironmentTurnTakerController();
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == environment.TurnTaker, DestroyAllTheThingsResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyAllTheThingsResponse(PhaseChangeAction phaseChange)
        {            
            // This card is excluded from the sweep, so it stays in play until the explicit
            // self-destroy below and is removed last.
            IEnumerator destroyE = base.DestroyCards(this.DecisionMaker, (Card card) => card.IsInPlay && card != this.Card && !card.IsCharacter && !card.IsRelic, false, null, null, null);
            if (base.UseUnityCoroutines)
            {
                // Each step is either yielded to the Unity scheduler or run to completion
                // synchronously, so the self-destroy never starts before the sweep finishes.
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyE);
            }
            destroyE = DestroyCard(Card, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroyE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroyE);
            }
            yield break;
        }
    }
}
