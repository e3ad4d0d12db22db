/*
 * When played, the team's character deals 1 toxic damage to the two lowest-HP hero targets. Each
 * target that is actually hurt gets a one-use status that reduces the damage it deals by 2 until
 * it leaves play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class LacedShurikenCardController : CardController
	{
		public LacedShurikenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Two targets 1 Toxic damage, lowest HP, add damage reduction
			IEnumerator coroutine = DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 1, DamageType.Toxic, false, false, null, 2, addStatusEffect: AddDamageReductionEffect);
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

		/// <summary>
		/// Passed as the addStatusEffect callback, so it runs once for each damage instance rather
		/// than once per play.
		/// </summary>
		private IEnumerator AddDamageReductionEffect(DealDamageAction dealDamage)
		{
			// A hit that dealt no damage adds no effect.
			if (dealDamage.DidDealDamage)
			{
				ReduceDamageStatusEffect effect = new ReduceDamageStatusEffect(2);
				// The source criteria name the hit card, so the reduction applies to damage that
				// card deals, not damage it takes.
				effect.SourceCriteria.IsSpecificCard = dealDamage.Target;
				effect.UntilCardLeavesPlay(dealDamage.Target);
				// Spent by the first reduction it makes; the target leaving play also ends it.
				effect.NumberOfUses = 1;

				IEnumerator coroutine = AddStatusEffect(effect);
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
