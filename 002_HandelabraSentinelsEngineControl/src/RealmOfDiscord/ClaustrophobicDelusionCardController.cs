/*
 * Makes a distortion card that decides, before damage is dealt to a non-hero target, whether that
 * target is immune. The decision is made only while the game controller is in pretend mode and is
 * cached in PerformImmune. The real pass reuses the cached value and then clears it, so a real
 * pass with no cached value grants no immunity.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class ClaustrophobicDelusionCardController : DistortionCardController
    {
        /// <summary>
        /// Null means no decision is cached; true grants immunity on the next real pass.
        /// </summary>
        public bool? PerformImmune;

        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                // Fast coroutines are allowed in pretend only when both the lowest and the highest
                // non-hero HP are unique.
                return base.IsLowestHitPointsUnique(card => !card.IsHero) && base.IsHighestHitPointsUnique(card => !card.IsHero, 1);
            }
        }

        public ClaustrophobicDelusionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNonHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            this.AddTrigger((DealDamageAction dd) => !dd.Target.IsHero, (DealDamageAction dd) => this.MaybeImmuneToDamageResponse(dd), TriggerType.ImmuneToDamage, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        protected IEnumerator MaybeImmuneToDamageResponse(DealDamageAction dd)
        {
            if (base.GameController.PretendMode)
            {
                List<bool> storedResults = new List<bool>();
                IEnumerator coroutine = base.DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.Target, false, (Card card) => !card.IsHero, dd, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // Immunity applies when at least one result is stored and the first is false:
                // [false] gives true, [true] gives false, and an empty list gives false.
                this.PerformImmune = new bool?(storedResults.Count() > 0 && !storedResults.First());
            }
            if (this.PerformImmune != null && (bool)this.PerformImmune)
            {
                IEnumerator coroutine = this.ImmuneToDamage(dd);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            // Only the real pass clears the cache, so a value computed in pretend survives into
            // the matching real damage.
            if (!base.GameController.PretendMode)
            {
                this.PerformImmune = null;
            }
            yield break;
        }
    }
}
