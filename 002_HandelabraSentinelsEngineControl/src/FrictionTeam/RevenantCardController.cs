/*
 * Adds two increases to damage dealt by villain targets. A before-timing trigger adds 1 when the
 * source is the villain target with the highest HP. Another adds 1 to every villain target's
 * damage while SetbackCharacter is an active hero. The highest-HP test runs only in pretend mode,
 * and its answer is kept in PerformIncrease, which the later real resolution reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.FrictionTeam
{
    public class RevenantCardController : CardController
    {
        public RevenantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowVillainTargetWithHighestHP();
        }

        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                // Returns the engine's uniqueness check on the highest HP among villain targets,
                // which ties the fast-pretend allowance to whether the highest-HP holder is
                // unambiguous.
                return this.GameController.IsHighestHitPointsUnique(c => c.IsVillain && c.IsTarget, 1);
            }
        }

        /// <summary>
        /// Shared between the pretend pass and the real pass. Null means no decision was stored;
        /// true adds 1 and false adds nothing.
        /// </summary>
        public bool? PerformIncrease { get; set; }
        public override void AddTriggers()
        {
            // Matches any damage whose source is a villain target; whether it is the highest one
            // is decided inside the response.
            Func<DealDamageAction, bool> criteria = dd => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget;

            // Whenever the villain target with the highest HP deals damage, increase that damage by 1.
            base.AddTrigger<DealDamageAction>(criteria, IncreaseDamageDealtResponse, TriggerType.ModifyDamageAmount, TriggerTiming.Before);
            // Stacks with the highest-HP increase. For example, 2 damage from the highest-HP
            // villain target with Setback active becomes 2 + 1 + 1 = 4.
            AddIncreaseDamageTrigger(dd=>IsHeroActiveInThisGame("SetbackCharacter") && dd.DamageSource.IsVillain && dd.DamageSource.IsTarget, 1);
        }

        protected IEnumerator IncreaseDamageDealtResponse(DealDamageAction dd)
        {
            // Before pretending, need to store whether the given source is the highest
            if (GameController.PretendMode)
            {
                List<bool> storedResults = new List<bool>();
                // The true argument asks for the highest rather than the lowest, among villain
                // cards, and passing dd lets the check be made for this specific damage action.
                IEnumerator coroutine = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.DamageSource.Card, true, (c) => c.IsVillain, dd, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // An empty result list means no answer came back, so PerformIncrease becomes null
                // and no increase is applied.
                if (storedResults.Count() > 0)
                {
                    PerformIncrease = storedResults.First();
                }
                else
                {
                    PerformIncrease = null;
                }
            }

            // Outside pretend mode nothing is recomputed. The value here is whatever the most
            // recent pretend pass stored.
            if (PerformIncrease != null)
            {
                if (PerformIncrease.Value)
                {
                    // Adds exactly 1 to the pending damage before it is dealt, because the trigger
                    // uses before timing.
                    IEnumerator coroutine = IncreaseDamage(dd, 1);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
        }
    }
}
