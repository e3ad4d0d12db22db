/*
 * Adds 2 to damage the character card deals to a villain target when that target has, or ties for,
 * the highest HP among villain targets. The check runs only in pretend mode. Its answer is stored
 * in PerformIncrease so that the real resolution can reuse it without deciding again. The real
 * pass then clears the stored answer. AllowFastCoroutinesDuringPretend reports when that pretend
 * pass may run fast.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
	public class GeneBoundShacklesCardController : CardController
	{

		public GeneBoundShacklesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Null means no answer is stored, so a real pass with no pretend pass before it adds
			// nothing.
			PerformIncrease = null;
            SpecialStringMaker.ShowVillainTargetWithHighestHPIfNotVillain(1, 1);
		}

        /// <summary>
        /// True in preview mode, or when IsHighestHitPointsUnique reports that the highest villain
        /// HP is held by a single card.
        /// </summary>
        public override bool AllowFastCoroutinesDuringPretend => GameController.PreviewMode || GameController.IsHighestHitPointsUnique((Card card) => IsVillain(card), 1);

        public bool? PerformIncrease { get; set; }

		public override void AddTriggers()
		{
			//When {Tempest} deals Villain target damage, if that Villain target has the highest HP or tied for the highest HP, increase that damage by 2.
			AddTrigger<DealDamageAction>((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(base.CharacterCard) && IsVillain(dealDamage.Target), (DealDamageAction dealDamage) => this.IncreaseDamageIfHighest(dealDamage), TriggerType.IncreaseDamage, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null, null);

		}

		private IEnumerator IncreaseDamageIfHighest(DealDamageAction dealDamage)
		{
			List<bool> storedResults = new List<bool>();
			// Only the pretend pass determines the answer and overwrites PerformIncrease. The real
			// pass skips this block and uses the stored answer.
			if (GameController.PretendMode)
			{
				IEnumerator determineE = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dealDamage.Target, true, (Card card) => IsVillain(card), dealDamage, storedResults);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(determineE);

                }
                else
                {
                    GameController.ExhaustCoroutine(determineE);
                    yield return null;
                }

                // An empty result list stores null, which means no increase later.
                if (storedResults.Count() > 0)
				{
					PerformIncrease = storedResults.First(); ;
				}
                else
                {
					PerformIncrease = null;
                }
			}
			if(PerformIncrease != null)
            {
				if (PerformIncrease.Value)
				{
					IEnumerator increaseE = IncreaseDamage(dealDamage, 2);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(increaseE);
					}
					else
					{
						GameController.ExhaustCoroutine(increaseE);
						yield return null;
					}


				}
			}
			// Clearing after the real pass stops an old answer from applying to the next damage
			// action.
			if(!GameController.PretendMode)
            {
				PerformIncrease = null;
            }
		}
    }
}
