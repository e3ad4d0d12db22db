/*
 * A card whose power draws 2 cards and then destroys the card itself. While it is in play, it
 * reduces by 1 damage that a villain deals to Knyfe's character card, but only when the source is
 * the villain target with the highest HP. Whether to reduce is decided in pretend mode and stored
 * in PerformReduction. A later real run uses that stored value and then clears it. The reduce
 * trigger is kept in _modifyDamageTrigger so the reduction can be tied to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class OverchargedNullShieldCardController : CardController
    {
        public OverchargedNullShieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            PerformReduction = null;
            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
        }

        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                return GameController.PreviewMode || GameController.IsHighestHitPointsUnique(card => IsVillain(card), 1);
            }
        }

        public bool? PerformReduction { get; set; }

        public override IEnumerator UsePower(int index = 0)
        {
            // Drawing comes before self-destruction, and both coroutines are created before either
            // one runs.
            IEnumerator drawCards = DrawCards(HeroTurnTakerController, 2);
            IEnumerator destroyThis = DestroyCard(Card);

            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCards);
                yield return GameController.StartCoroutine(destroyThis);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCards);
                GameController.ExhaustCoroutine(destroyThis);
            }
        }

        /// <summary>
        /// Set in AddTriggers and passed to ReduceDamage, so the reduction is attributed to this
        /// trigger.
        /// </summary>
        private ITrigger _modifyDamageTrigger;

        public override void AddTriggers()
        {
            _modifyDamageTrigger = AddTrigger<DealDamageAction>(dd => IsVillain(dd.DamageSource.Card) && dd.Target == CharacterCard, ReduceDamageIfHighest, TriggerType.ReduceDamage, TriggerTiming.Before);
        }

        private IEnumerator ReduceDamageIfHighest(DealDamageAction dd)
        {
            // Unlike the neutralizer card, this checks the damage source rather than the target,
            // because the criterion is villain damage dealt to Knyfe.
            if (GameController.PretendMode)
            {
                List<bool> storedResults = new List<bool>();

                IEnumerator determineIfMostHeplit = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.DamageSource.Card, true, card => IsVillain(card), dd, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(determineIfMostHeplit);
                }
                else
                {
                    GameController.ExhaustCoroutine(determineIfMostHeplit);
                }

                // No result means PerformReduction stays null and no reduction happens.
                if (storedResults.Count() > 0)
                {
                    PerformReduction = storedResults.First();
                }
                else
                {
                    PerformReduction = null;
                }
            }


            // In a real run with no earlier pretend pass, the value is still null, so damage is
            // not reduced.
            if (PerformReduction != null && PerformReduction.Value)
            {
                IEnumerator reduceDamage = ReduceDamage(dd, 1, _modifyDamageTrigger);
                if(UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(reduceDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(reduceDamage);
                }
            }

            // Clearing only after a real run keeps the pretend answer available until the real
            // damage resolves.
            if (!GameController.PretendMode)
            {
                PerformReduction = null;
            }
        }
    }
}
