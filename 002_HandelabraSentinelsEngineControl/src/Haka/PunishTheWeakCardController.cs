using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	/// <summary>
	/// Card that raises Haka's damage by 1 against the non-hero target with the lowest HP and
	/// lowers it by 1 against any other target. Its power destroys it.
	/// </summary>
	public class PunishTheWeakCardController : CardController
	{
		public PunishTheWeakCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
            SpecialStringMaker.ShowNonHeroTargetWithLowestHP(1, 1);
		}

        /// <summary>
        /// Fast coroutines are only allowed in pretend mode if the lowest-HP choice is unique,
        /// because a tie would need a player decision during the preview.
        /// </summary>
        public override bool AllowFastCoroutinesDuringPretend
        {
            get
            {
                //Keep "fast coroutines" on only if the non-hero target with the lowest HP is unique.
                return GameController.IsLowestHitPointsUnique((Card card) => !card.IsHero);
            }
        }

        private ITrigger modifyDamageTrigger = null;
        /// <summary>
        /// Holds the result worked out in pretend mode so the real pass reuses it instead of asking
        /// again. Null means no decision was made.
        /// </summary>
        public bool? PerformIncrease { get; set; }
        public override void AddTriggers()
        {
            //When Haka deals damage, that damage is increased or reduced by 1.
            modifyDamageTrigger = this.AddTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(this.CharacterCard), ModifyDamageResponse, TriggerType.ModifyDamageAmount, TriggerTiming.Before);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Destroy this card.
            IEnumerator destroyCoroutine = this.DestroyCard(this.Card, false);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }
        }

        private IEnumerator ModifyDamageResponse(DealDamageAction dealDamage)
        {
            // Outside pretend mode the value stored by the earlier pretend pass is used as it
            // stands, unless no value was stored.
            if (GameController.PretendMode || PerformIncrease == null) // if pretending or nothing is stored, determine now and save the result for future reference
            {
                List<bool> storedResults = new List<bool>();
                IEnumerator determineCoroutine = this.DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dealDamage.Target, false, (Card card) => !card.IsHero, dealDamage, storedResults);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(determineCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(determineCoroutine);
                    yield return null;
                }

                if (storedResults.Count() > 0)
                {
                    PerformIncrease = storedResults.First();
                }
                else
                {
                    // If no result came back, null falls through to the reduce branch.
                    PerformIncrease = null;
                }
            }

            // Only an explicit true increases the damage; false and null both reduce it.
            if (PerformIncrease == true) // increase damage
            {
                //Increase damage by 1
                IEnumerator damageCoroutine = IncreaseDamage(dealDamage, 1);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(damageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(damageCoroutine);
                    yield return null;
                }
            }
            else
            {
                //Reduce damage by 1
                IEnumerator reduceCoroutine = ReduceDamage(dealDamage, 1, this.modifyDamageTrigger);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(reduceCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(reduceCoroutine);
                    yield return null;
                }
            }

            // if not pretending, reset
            if (!GameController.PretendMode)
            {
                PerformIncrease = null;
            }
        }
	}
}
