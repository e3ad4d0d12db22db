/*
 * Lets the player choose an active hero character card, and that hero then deals 3 melee damage to
 * a target the player selects. If Writhe is active and the damaged target is left at 4 HP or less,
 * the target is destroyed. The chosen hero and the resulting damage action are passed between
 * steps through result lists that the engine fills in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class FlingIntoDarknessCardController : SentinelCardController
	{
		public FlingIntoDarknessCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// The card's status text reports whether Writhe is active, because the destroy step in
			// Play depends on it.
			base.SpecialStringMaker.ShowIfElseSpecialString(() => Writhe.IsActive, () => Writhe.Title + " is active.", () => Writhe.Title + " is not active.");
		}

		public override IEnumerator Play()
		{
			List<Card> storedResults = new List<Card>();
			// Only the chosen hero card is stored here. If none is chosen, storedResults stays
			// empty and the whole damage branch below is skipped.
			IEnumerator coroutine = base.SelectActiveHeroCharacterCardToDealDamage(storedResults, 3, DamageType.Melee);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			if (storedResults.FirstOrDefault() != null)
			{
				List<DealDamageAction> storedDD = new List<DealDamageAction>();
				// storedDD captures the damage action so the target's remaining HP can be checked
				// after the damage resolves. Because the selection is optional, the list may stay
				// empty.
				coroutine = base.SelectTargetAndDealDamage(storedResults.FirstOrDefault(), 3, DamageType.Melee, optional: true, storedResults: storedDD);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
				DealDamageAction dealDamageAction = storedDD.FirstOrDefault();
				// HitPoints is read after the damage. For example, a 7 HP target hit for 3 is left
				// at 4 and destroyed. A declined selection, or a target with no HP value, skips
				// the destroy.
				if (Writhe.IsActive && dealDamageAction != null && dealDamageAction.Target != null && dealDamageAction.Target.HitPoints.HasValue && dealDamageAction.Target.HitPoints <= 4)
				{
					coroutine = base.DestroyCard(dealDamageAction.Target);
					if (this.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
					}
				}
			}
			yield break;
		}
	}
}
