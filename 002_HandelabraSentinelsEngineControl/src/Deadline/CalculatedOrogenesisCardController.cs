using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    /// <summary>
    /// Each villain turn, brings out an environment card and has it attack.
    /// </summary>
    public class CalculatedOrogenesisCardController : CardController
    {
        public CalculatedOrogenesisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //At the start of the villain turn, place the top card of the environment deck into play. 
            //That card deals 2 melee damage to a non-villain target.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayAndDamageResponse, new[] { TriggerType.PlayCard, TriggerType.DealDamage });
        }

        /// <summary>
        /// The played card is read from the stored results; if the environment deck plays nothing,
        /// no damage follows.
        /// </summary>
        private IEnumerator PlayAndDamageResponse(PhaseChangeAction p)
        {
            List<Card> storedResults = new List<Card>();

            //Play top card of environment deck
            IEnumerator coroutine = PlayTopCardOfDeck(FindEnvironment(), false, 1, false, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //The played card deals 2 melee damage to a non-villain target.
            Card env = storedResults.FirstOrDefault();
            if (env != null)
            {
                // The environment card is the damage source, so effects on the environment change
                // this damage, not the villain's.
                coroutine = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, env), 2, DamageType.Melee, 1, false, 1, additionalCriteria: (Card c) => !c.IsVillain, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
