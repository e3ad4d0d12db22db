/*
 * Mechanical golem card with no effect when played; all its behavior is a destruction trigger.
 * When destroyed, its character card deals 2 projectile damage to a selected target. The hero turn
 * taker controller then selects a card matching the ongoing-or-environment criteria to destroy.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class BeeBotCardController : MechanicalGolemCardController
    {
        public BeeBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Play only yields once; the card acts solely through its trigger.
            yield return null;
        }

        public override void AddTriggers()
        {
            // Both trigger types are listed because the response deals damage and then destroys a
            // card.
            AddWhenDestroyedTrigger(DealDamageResponse, new [] { TriggerType.DealDamage, TriggerType.DestroyCard});
        }

        private IEnumerator DealDamageResponse(DestroyCardAction destroy)
        {
            IEnumerator dealDamage = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Projectile);
            IEnumerator destroyTarget = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(c => c.IsOngoing || c.IsEnvironment, "ongoing or equipment"), true);
            // The damage is resolved before the destroy selection in both coroutine modes.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
                yield return GameController.StartCoroutine(destroyTarget);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
                GameController.ExhaustCoroutine(destroyTarget);
                yield return null;

            }
        }
    }
}
