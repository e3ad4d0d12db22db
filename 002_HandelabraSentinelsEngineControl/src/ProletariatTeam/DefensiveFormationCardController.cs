/*
 * Reduces damage dealt to a Proletariat target when that target has the lowest HP among
 * Proletariat cards, by the number of Proletariat cards in play. The lowest-HP check runs only
 * while the game controller is in pretend mode, and its answer is kept in PerformReduction.
 * Outside pretend mode that stored answer is read back unchanged, so the reduction decision is not
 * recomputed on that pass.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class DefensiveFormationCardController : CardController
	{

		public DefensiveFormationCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override bool AllowFastCoroutinesDuringPretend
		{
			get
			{
				return GameController.IsLowestHitPointsUnique((Card c) => c.IsProletariat);
			}
		}
		/// <summary>
		/// Null means the pretend check produced no answer, and only true leads to a reduction.
		/// Because it is a property, the value stays set between runs of the response.
		/// </summary>
		public bool? PerformReduction { get; set; }

        private ITrigger _modifyDamageTrigger;

		public override void AddTriggers()
		{
			// The trigger is kept in a field so it can be handed to ReduceDamage as the trigger
			// applying the modification.
			this._modifyDamageTrigger = AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target.IsProletariat, ReduceDamageDealtResponse, TriggerType.ModifyDamageAmount, TriggerTiming.Before);
		}

		protected IEnumerator ReduceDamageDealtResponse(DealDamageAction dd)
		{
			if (GameController.PretendMode)
			{
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.Target, false, (Card c) => c.IsProletariat, dd, storedResults);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				if (storedResults.Count() > 0)
				{
					PerformReduction = storedResults.FirstOrDefault();
				}
				else
				{
					PerformReduction = null;
				}
			}
            if (PerformReduction.HasValue && PerformReduction.Value)
            {
                // The reduction is the count of Proletariat cards in play with game text, counted
                // again when the reduction is applied. For example, with three such cards in play,
                // 5 damage becomes 2.
                IEnumerator coroutine = ReduceDamage(dd, new Func<DealDamageAction, int>(card => GameController.FindCardsWhere(new Func<Card, bool>(c => c.IsInPlayAndHasGameText && c.IsProletariat), true).Count()), this._modifyDamageTrigger);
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
		}
	}
}
