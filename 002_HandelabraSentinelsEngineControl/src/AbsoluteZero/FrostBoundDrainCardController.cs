/*
 * Plays a one-shot effect for the hero's character card: it has the player pick one non-hero
 * target to take 3 cold damage, and it takes 3 fire damage itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
	public class FrostBoundDrainCardController : CardController
	{
		public FrostBoundDrainCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// This hero deals itself 3 fire damage.
			IEnumerator dealDamageSelf = this.DealDamage(this.CharacterCard, this.CharacterCard, 3, DamageType.Fire);
			
			// This hero deals one non-hero target 3 cold damage.
			IEnumerator dealDamageOther = this.SelectTargetAndDealDamage(this.CharacterCard, 3, DamageType.Cold, false, false, (Card card) => !card.IsHero);

			// Building the enumerators does not yet decide the order. The order they are started
			// here does, so the cold damage to the chosen target resolves before the fire damage
			// to the hero.
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageOther);
				yield return base.GameController.StartCoroutine(dealDamageSelf);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageOther);
				base.GameController.ExhaustCoroutine(dealDamageSelf);
			}
			yield break;
		}
	}
}
