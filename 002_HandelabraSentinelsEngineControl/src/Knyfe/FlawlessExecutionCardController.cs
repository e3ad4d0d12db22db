/*
 * Destroys any target that Knyfe's character card leaves at exactly 1 HP after dealing it damage.
 * The trigger fires after damage lands, and its response destroys the target and then posts a
 * message.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class FlawlessExecutionCardController : CardController
    {
        public FlawlessExecutionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddTrigger<DealDamageAction>(dd => dd.DidDealDamage && dd.DamageSource.Card == CharacterCard && dd.Target.HitPoints == 1, DestroyIfOneHPResponse, TriggerType.DealDamage, TriggerTiming.After);
        }

        private IEnumerator DestroyIfOneHPResponse(DealDamageAction dd)
        {
            // The trigger's 1 HP test is repeated here, so if the target's HP has changed by the
            // time the response runs, nothing is destroyed.
            if(dd.Target.HitPoints == 1)
            {
                IEnumerator destroyCard = DestroyCard(dd.Target);
                // The message is built before the destruction but runs after it, so it follows the
                // destroy in the game log.
                IEnumerator message = SendMessage(CharacterCard.Title + " reduced " + dd.Target.Title + " to 1 HP, so Flawless Execution destroys " + dd.Target.Title + "!");
                if(UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyCard);
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyCard);
                    GameController.ExhaustCoroutine(message);
                }
            }
        }
    }
}
