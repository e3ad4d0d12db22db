/*
 * Makes the non-hero targets with the lowest HP immune to damage, and at the start of the villain
 * turn has each hero target deal itself 2 psychic damage. The immunity is decided once per damage
 * action: during the engine's pretend pass, the card works out whether the target counts as
 * lowest, stores the answer in PerformImmune, and reuses it when the damage resolves for real.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class MisplacedMemoCardController : CardController
    {
        public MisplacedMemoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonHeroTargetWithLowestHP();
        }

        public override bool AllowFastCoroutinesDuringPretend
        {
            //so long as the highest and lowest cards are both unambiguous, we can fast coroutine. Thankfully we're only checking for non-hero targets
            get
            {
                // With non-hero targets at 3 and 5 HP, both checks pass. With two at 3 HP, the
                // lowest is not unique, so this returns false.
                return IsLowestHitPointsUnique(c => !c.IsHero) && IsHighestHitPointsUnique(c => !c.IsHero);
            }
        }

        public override void AddTriggers()
        {
            // Non-hero targets with the lowest HP are immune to damage.
            AddTrigger<DealDamageAction>(
                dd => CanCardBeConsideredLowestHitPoints(dd.Target , c => !c.IsHero),
                MaybeImmuneToDamageResponse,
                TriggerType.ImmuneToDamage,
                TriggerTiming.Before);

            // At the start of the villain turn, each hero target deals itself 2 psychic damage.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, this.SelfDamageResponse, TriggerType.DealDamage);
        }

        /// <summary>
        /// Shared between the pretend and real resolution of one damage action. Null means no
        /// answer has been worked out yet.
        /// </summary>
        private bool? PerformImmune = null;

        private IEnumerator MaybeImmuneToDamageResponse(DealDamageAction dd)
        {
            // Only the pretend pass computes the answer, and the real pass reads the stored value.
            if (GameController.PretendMode)
            {
                List<bool> storedResults = new List<bool>();

                IEnumerator coroutine = this.DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.Target, false, (Card c) => !c.IsHero, dd, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }

                // An empty result counts as not immune.
                this.PerformImmune = storedResults.Count() > 0 && storedResults.First();
            }

            // Outside pretend mode, a null value lets the damage go ahead without immunity.
            if (this.PerformImmune != null && this.PerformImmune.Value)
            {
                IEnumerator coroutine = this.ImmuneToDamage(dd);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            //we've finished this damage - clear out our data
            if (!GameController.PretendMode)
            {
                // Clearing only after the real pass keeps the answer between the pretend and real
                // resolution, and keeps it from carrying over to the next damage action.
                this.PerformImmune = null;
            }
            yield break;
        }

        private IEnumerator SelfDamageResponse(PhaseChangeAction phaseChange)
        {
            // Each hero target is both the source and the target of its own 2 psychic damage.
            IEnumerator damageCoroutine = base.DealDamageToSelf((Card c) => c.IsHero, 2, DamageType.Psychic);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageCoroutine);
            }
            yield break;
        }
    }
}
