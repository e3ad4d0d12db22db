/*
 * Gives the character card a power that lets the player pick a target for 2 melee damage from this
 * card. The power hooks a callback onto that damage, so the target that is hit gets a status
 * effect making the next damage it takes irreducible. The selection is optional, and the callback
 * runs only through the damage call, never on its own.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class AdamantMainstayCharacterCardController : SentinelHeroCharacterCardController
	{
		public AdamantMainstayCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// The addStatusEffect callback receives the resulting DealDamageAction, which is how
			// NextDamageIsIrreducibleResponse learns which target was struck.
			IEnumerator coroutine = SelectTargetAndDealDamage(Card, 2, DamageType.Melee, optional: true, addStatusEffect: (DealDamageAction dd) => NextDamageIsIrreducibleResponse(dd));
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		private IEnumerator NextDamageIsIrreducibleResponse(DealDamageAction dd)
		{
			// The effect is tied to dd.Target alone. NumberOfUses of 1 limits it to a single
			// damage instance, and UntilCardLeavesPlay also bounds it by that target staying in
			// play.
			MakeDamageIrreducibleStatusEffect makeDamageIrreducibleStatusEffect = new MakeDamageIrreducibleStatusEffect();
			makeDamageIrreducibleStatusEffect.TargetCriteria.IsSpecificCard = dd.Target;
			makeDamageIrreducibleStatusEffect.NumberOfUses = 1;
			makeDamageIrreducibleStatusEffect.UntilCardLeavesPlay(dd.Target);
			IEnumerator coroutine = AddStatusEffect(makeDamageIrreducibleStatusEffect, true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
