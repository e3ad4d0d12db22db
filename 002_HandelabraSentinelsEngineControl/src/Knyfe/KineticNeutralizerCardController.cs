/*
 * Adds 1 to damage Knyfe's character card deals to a villain target, but only when that target is
 * the villain with the highest HP. The check runs in pretend mode and is stored in
 * PerformIncrease. A later non-pretend run uses the stored answer instead of asking again, and
 * then clears it. AllowFastCoroutinesDuringPretend lets the pretend pass skip interaction in
 * preview, or when no tie for highest HP needs a player to choose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
    public class KineticNeutralizerCardController : CardController
    {
        public KineticNeutralizerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            PerformIncrease = null;
            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
        }

        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                return GameController.PreviewMode || GameController.IsHighestHitPointsUnique(card => IsVillain(card), 1);
            }
        }

        /// <summary>
        /// Null means no answer is stored, so no increase is applied.
        /// </summary>
        public bool? PerformIncrease { get; set; }

        public override void AddTriggers()
        {
            AddTrigger<DealDamageAction>(dd => dd.DamageSource.IsSameCard(CharacterCard) && IsVillain(dd.Target), IncreaseDamageIfHighest, TriggerType.IncreaseDamage, TriggerTiming.Before);
        }

        private IEnumerator IncreaseDamageIfHighest(DealDamageAction dd)
        {
            // Only in pretend mode is the target checked and the result saved. Outside pretend
            // mode, whatever an earlier pretend pass stored is used.
            if (GameController.PretendMode)
            {
                List<bool> storedResults = new List<bool>();

                IEnumerator determineIfMostHeplit = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.Target, true, card => IsVillain(card), dd, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(determineIfMostHeplit);
                }
                else
                {
                    GameController.ExhaustCoroutine(determineIfMostHeplit);
                }

                // An empty result list leaves PerformIncrease null, which blocks the increase
                // below.
                if (storedResults.Count() > 0)
                {
                    PerformIncrease = storedResults.First();
                }
                else
                {
                    PerformIncrease = null;
                }
            }
            

            if (PerformIncrease != null && PerformIncrease.Value)
            {
                IEnumerator increaseDamage = IncreaseDamage(dd, 1, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(increaseDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(increaseDamage);
                }
            }

            // The value is cleared only after a real run, so one pretend pass feeds exactly the
            // real run that follows it.
            if (!GameController.PretendMode)
            {
                PerformIncrease = null;
            }
        }
    }
}
