/*
 * Card controller with two effects: every damage action is raised by 1, and when the card is
 * destroyed it strikes every target with one 2 fire and one 2 projectile damage instance.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class ExplosivesWagonCardController : CardController
	{
		
		public ExplosivesWagonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		public override void AddTriggers()
		{
			// All damage is increased by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => true;
			// The criteria accepts every DealDamageAction, so no source, target or damage type is
			// excluded.
			this.AddIncreaseDamageTrigger(criteria, 1, null, null);
			// When this card is destroyed, it deals each target 2 fire and 2 projectile damage.
			this.AddWhenDestroyedTrigger(this.DealDamageToAllTargets, new TriggerType[]{TriggerType.DealDamage});
		}

		private IEnumerator DealDamageToAllTargets(DestroyCardAction destroy)
		{
			List<DealDamageAction> damageInstances = new List<DealDamageAction>();
			// Each template names this card as the source and leaves the target argument null,
			// with targets coming from targetCriteria below.
			damageInstances.Add(new DealDamageAction(base.GetCardSource(null), new DamageSource(this.GameController, Card), null, 2, DamageType.Fire, false, null, null, null, false));
			damageInstances.Add(new DealDamageAction(base.GetCardSource(null), new DamageSource(this.GameController, Card), null, 2, DamageType.Projectile, false, null, null, null, false));
			// Every card passes this filter, with no hero, villain or environment check.
			Func<Card, bool> targetCriteria = (Card c) => true;
			IEnumerator coroutine = this.DealMultipleInstancesOfDamage(damageInstances, targetCriteria, null, null, null);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
