/*
 * Increases Melee damage dealt by a Proletariat card when that card has the highest HP among
 * Proletariat cards. The highest-HP check runs only in pretend mode and is stored in
 * PerformIncrease. Outside pretend mode the stored value is read back instead of checking again.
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
	public class EverymansStrengthCardController : CardController
	{
		public EverymansStrengthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		/// <summary>
		/// Reports whether the highest HP among Proletariat cards is unique, as the game controller
		/// computes it.
		/// </summary>
		public override bool AllowFastCoroutinesDuringPretend
		{
			get
			{
				return GameController.IsHighestHitPointsUnique((Card c) => c.IsProletariat, 1);
			}
		}

		public bool? PerformIncrease { get; set; }


		public override void AddTriggers()
		{
			// The IsCard test comes before the source card is read, so damage from a source that
			// is not a card is excluded.
			AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsProletariat && dd.DamageType == DamageType.Melee, IncreaseDamageDealtResponse, TriggerType.ModifyDamageAmount, TriggerTiming.Before);
		}

		protected IEnumerator IncreaseDamageDealtResponse(DealDamageAction dd)
		{
			if (GameController.PretendMode)
			{
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = DetermineIfGivenCardIsTargetWithLowestOrHighestHitPoints(dd.DamageSource.Card, true, (Card c) => c.IsProletariat, dd, storedResults);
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
					PerformIncrease = storedResults.FirstOrDefault();
				}
				else
				{
					PerformIncrease = null;
				}
			}
			if (PerformIncrease.HasValue && PerformIncrease.Value)
			{
                // The bonus is 7 minus the number of Proletariat cards in play with game text, so
                // fewer remaining cards mean more damage. For example, with four in play, 2 Melee
                // damage becomes 5.
                IEnumerator coroutine = IncreaseDamage(dd, new Func<DealDamageAction, int>(card => 7 - GameController.FindCardsWhere(new Func<Card, bool>(c => c.IsInPlayAndHasGameText && c.IsProletariat), true).Count()));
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
