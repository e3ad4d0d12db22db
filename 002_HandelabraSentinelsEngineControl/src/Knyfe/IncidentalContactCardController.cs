/*
 * On play the hero deals 1 energy damage to every target. A trigger that exists only for this play
 * gives each target that took damage and survived 1 more energy damage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
	public class IncidentalContactCardController : CardController
	{
		public IncidentalContactCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// The trigger matches only damage whose card source is this controller, that dealt
			// damage, did not destroy its target and was not optional.
			var trigger = this.AddTrigger((DealDamageAction dd) => dd.DidDealDamage && !dd.DidDestroyTarget && !dd.WasOptional && dd.CardSource.CardController == this, DealDamageAgainResponse, TriggerType.DealDamage, TriggerTiming.After);
			IEnumerator coroutine = base.DealDamage(CharacterCard, (Card c) => c.IsTarget, 1, DamageType.Energy);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// Removing the trigger once the damage finishes keeps it from reacting to later damage
			// from this card.
			RemoveTrigger(trigger);
			yield break;
		}

		private IEnumerator DealDamageAgainResponse(DealDamageAction dd)
		{
			if(dd.Target != null && dd.DidDealDamage)
			{
				// The repeat passes true as its final argument; if that marks it optional, the
				// WasOptional check stops it from triggering yet another repeat.
				IEnumerator coroutine = DealDamage(CharacterCard, dd.Target, 1, DamageType.Energy, false, true);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}
	}
}
