/*
 * Gives this title to a target that deals damage to a different target while a damage reduction
 * aimed at that target was applied or skipped. Afterwards, each time the holder deals damage to a
 * target, an extra 2 damage is set up for the next damage to that target. GrantedDamage remembers
 * the granting action so that it does not also trigger the bonus.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class TitleTheSeekerCardController : TitleCardController<DealDamageAction>
    {
        /// <summary>
        /// This is set in TitleGrantedToWhom and compared by reference in the trigger criteria.
        /// </summary>
        private DealDamageAction GrantedDamage;

        public TitleTheSeekerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            GameActionCriteria = (DealDamageAction dd) =>
            {
                // Gathers the ReduceDamageTriggers behind reductions on this action, counting
                // skipped modifiers as well as applied ones.
                IEnumerable<ReduceDamageTrigger> sources = from rda in dd.DamageModifiers.Union(dd.SkippedDamageModifiers) where rda is ReduceDamageAction select rda as ReduceDamageAction into rda where rda.TriggerSource != null && rda.TriggerSource is ReduceDamageTrigger select rda.TriggerSource as ReduceDamageTrigger;
                // Self-damage is excluded, and a reduction qualifies only if its target criteria
                // accepts this damage's target.
                return dd.DidDealDamage && dd.DamageSource.IsTarget && dd.DamageSource.IsSameCard(dd.Target) == false && sources.Any((ReduceDamageTrigger t) => t.TargetCriteria != null && t.TargetCriteria(dd.Target));
            };
            TitleGrantedToWhom = (DealDamageAction action, List<Card> list) =>
            {
                GrantedDamage = action;
                list.Add(action.DamageSource.Card);
                return DoNothing();
            };
        }

        protected override void AddTitleGrantedTriggers()
        {
            AddTrigger((DealDamageAction dd) => dd != GrantedDamage && dd.DamageSource.IsSameCard(GetCardThisCardIsBelow()) && dd.DidDealDamage && dd.Target.IsTarget, IncreaseNextDamageResponse, TriggerType.AddStatusEffectToDamage, TriggerTiming.After);
        }

        private IEnumerator IncreaseNextDamageResponse(DealDamageAction dd)
        {
            IncreaseDamageStatusEffect increaseDamageStatusEffect = new IncreaseDamageStatusEffect(2);
            // The effect is pinned to the damaged card, gets one use and ends if that card leaves
            // play.
            increaseDamageStatusEffect.TargetCriteria.IsSpecificCard = dd.Target;
            increaseDamageStatusEffect.NumberOfUses = 1;
            increaseDamageStatusEffect.UntilCardLeavesPlay(dd.Target);
            IEnumerator coroutine = AddStatusEffect(increaseDamageStatusEffect);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
