/*
 * A card whose power makes Knyfe hit a chosen target with 1 melee and then 1 energy damage. At the
 * start of its owner's turn, Knyfe deals 4 melee damage to a chosen target, and if that damage
 * lands, the card destroys itself. So if the start-of-turn hit is blocked or deals no damage, the
 * card stays in play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class PrimedPunchCardController : CardController
    {
        public PrimedPunchCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == TurnTaker, p => DealDamageAndDestroyResponse(p), TriggerType.DealDamage);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<DealDamageAction> damageInstances = new List<DealDamageAction>();
            // The target is left null here and filled in by the selection call below, so both
            // instances go to the target that was picked.
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, base.CharacterCard), null, 1, DamageType.Melee));
            damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, base.CharacterCard), null, 1, DamageType.Energy));
            IEnumerator coroutine = SelectTargetsAndDealMultipleInstancesOfDamage(damageInstances, null, null, new int?(1), new int?(1), false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// storedResults records the damage action, so the code can check afterwards whether any
        /// damage was actually dealt.
        /// </summary>
        private IEnumerator DealDamageAndDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            IEnumerator coroutine = this.SelectTargetAndDealDamage(base.CharacterCard, 4, DamageType.Melee, true, false, null, null, storedResults, false, false, null, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            DealDamageAction dd = storedResults.FirstOrDefault<DealDamageAction>();
            // Destruction needs a damage action that did deal damage. If no target was chosen, or
            // the damage was prevented or reduced to nothing, the card stays.
            if (dd != null && dd.DidDealDamage)
            {
                coroutine = base.DestroyCard(base.Card, false, null, null, null, null, null, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
