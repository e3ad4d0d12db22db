using System;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// Link that reduces the first damage its target deals each turn by 1 and makes the target hit
	/// itself at the end of its owner's turn.
	/// </summary>
	public class CortexHyperstimulatorCardController : LinkCardController
	{
		private const string FirstTimeDealingDamage = "FirstTimeDealingDamage";
		
		ITrigger _reduceDamageTrigger;

		
		public CortexHyperstimulatorCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Set the property
			this.SetCardProperty("FirstTimeDealingDamage", false);
			yield return null;
		}

		public override void AddTriggers()
		{
			// "Protected Link": The first time target this is next to would deal damage each turn, reduce that damage by 1
			this._reduceDamageTrigger = base.AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.GetCardThisCardIsNextTo()) && !base.HasBeenSetToTrueThisTurn("FirstTimeDealingDamage"), new Func<DealDamageAction, IEnumerator>(this.ReduceDamageResponse), null, true);
			// At the end of their turn, that target deals itself 1 lightning damage
			base.AddEndOfTurnTrigger((TurnTaker tt) => base.GetCardThisCardIsNextTo() != null && tt == base.GetCardThisCardIsNextTo().Owner, delegate (PhaseChangeAction p)
			{
				return base.DealDamage(base.GetCardThisCardIsNextTo(), base.GetCardThisCardIsNextTo(), 1, DamageType.Lightning, false, false, false, null, null, null);
			}, Handelabra.Sentinels.Engine.Model.TriggerType.DealDamage, null);
			base.AddTriggers();
			
		}
		
		// Reduce the first instance of damage dealt each turn.
		private IEnumerator ReduceDamageResponse(DealDamageAction dd)
		{
			
			// Set it to true
			base.SetCardPropertyToTrueIfRealAction("FirstTimeDealingDamage", null);
			// Reduce damage (standard issue)
			IEnumerator coroutine = this.ReduceDamage(dd, 1, this._reduceDamageTrigger); ;
			if (base.UseUnityCoroutines)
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
