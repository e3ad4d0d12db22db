/*
 * Adds a trigger that answers fire damage to the hero's character card. After such damage lands,
 * it shows a message and the hero deals cold damage of the same amount to a target of the player's
 * choice.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
	public class IsothermicTransducerCardController : CardController
	{
		public IsothermicTransducerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}
		public override void AddTriggers()
		{
			// Fires after the damage action, and only when damage was actually dealt, it was fire,
			// and the character card is not about to be destroyed. Because of DidDealDamage, fire
			// damage that was fully prevented does not set it off.
			AddTrigger((DealDamageAction dealDamage) => !WillBeDestroyed(this.CharacterCard) && dealDamage.Target == this.CharacterCard && dealDamage.DamageType == DamageType.Fire && dealDamage.DidDealDamage, CounterDamageResponse, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.DamageTaken);
		}
		public IEnumerator CounterDamageResponse(DealDamageAction dealDamage)
		{
			IEnumerator message = GameController.SendMessageAction(this.Card.Title + " reacts!", Priority.Medium, GetCardSource(), null, false);
			// dealDamage.Amount is the damage taken, so 4 fire damage taken becomes 4 cold damage
			// dealt.
			IEnumerator dealDamageEnumerator = this.SelectTargetAndDealDamage(this.CharacterCard, dealDamage.Amount, DamageType.Cold, false, false);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(message);
				yield return base.GameController.StartCoroutine(dealDamageEnumerator);
			}
			else
			{
				base.GameController.ExhaustCoroutine(message);
				base.GameController.ExhaustCoroutine(dealDamageEnumerator);
			}
			yield break;
		}
	}
}
