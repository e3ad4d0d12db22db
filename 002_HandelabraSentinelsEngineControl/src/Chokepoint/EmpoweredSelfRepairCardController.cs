/*
 * Plays a card that heals the villain character by 5 and deals 5 energy damage to the non-villain
 * target with the lowest HP. If that damage destroys the target, the villain character heals 10
 * more. A temporary hidden trigger records destroyed cards in _targetsDestroyed only while the
 * damage resolves, and the list is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Chokepoint
{
    public class EmpoweredSelfRepairCardController : CardController
    {
        /// <summary>
        /// This list collects cards destroyed during the damage step. It is replaced with an empty
        /// list at the end of every play, so each play starts fresh.
        /// </summary>
        private List<Card> _targetsDestroyed = new List<Card>();
        public EmpoweredSelfRepairCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonVillainTargetWithLowestHP();
        }

        public override IEnumerator Play()
        {
            IEnumerator gainHp = GainHP(CharacterCard, 5);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(gainHp);
            }
            else
            {
                GameController.ExhaustCoroutine(gainHp);
                yield return null;
            }
            Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.WasCardDestroyed;
            // The trigger is registered just before the damage, so a destruction caused by that
            // damage is caught. It is hidden, and it matches any card actually destroyed.
            var trigger = AddTrigger(criteria, (DestroyCardAction d) => StoreDestroyedTargetResponse(d), TriggerType.Hidden, TriggerTiming.After, ActionDescription.Unspecified, false);
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // storedResults keeps the damage action, so its original target can be compared
            // afterwards.
            IEnumerator coroutine = DealDamageToLowestHP(CharacterCard, 1, (Card c) => !c.IsVillain, 5, DamageType.Energy, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The trigger is removed right after the damage, so later destructions are not
            // recorded.
            RemoveTrigger(trigger, false);
            DealDamageAction action = storedResults.FirstOrDefault();
            // The check uses OriginalTarget, the card first picked for the damage. For example, a
            // target at 4 HP taking 5 is destroyed, which grants 10 HP, while a target at 6 HP
            // survives and grants nothing.
            if (action != null && action.OriginalTarget != null && _targetsDestroyed.Contains(action.OriginalTarget))
            {
                _targetsDestroyed = new List<Card>();
                coroutine = GainHP(CharacterCard, 10);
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
            else
            {
                _targetsDestroyed = new List<Card>();
            }
            yield break;
        }

        private IEnumerator StoreDestroyedTargetResponse(DestroyCardAction d)
        {
            // This records any destroyed card, not only the damage target. The check in Play picks
            // out the target.
            _targetsDestroyed.Add(d.CardToDestroy.Card);
            yield return null;
        }
    }
}
