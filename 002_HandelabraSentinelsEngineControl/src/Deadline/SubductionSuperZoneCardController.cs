/*
 * At the start of the villain turn, the villain character deals each non-villain target two
 * separate 1-point instances of damage, one melee and one fire. The two instances are built as a
 * list and handed to DealMultipleInstancesOfDamage. That call applies them to each target the
 * criterion selects, in the usual choice between Unity coroutines and inline exhaustion.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
    public class SubductionSuperZoneCardController : CardController
    {
        public SubductionSuperZoneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //At the start of the villain turn, the villain deals each non-villain target 1 melee damage and 1 fire damage.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction p)
        {
            List<DealDamageAction> damageInstances = new List<DealDamageAction>();
            // The target is left null because the targets come from the criterion passed to
            // DealMultipleInstancesOfDamage, not from this action.
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Melee));
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Fire));
            // Because the instances are separate, each can be reduced or prevented on its own. A
            // target that reduces damage by 1 takes 0 from each.
            IEnumerator coroutine = DealMultipleInstancesOfDamage(damageInstances, (Card c) => !c.IsVillain);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }
    }
}
