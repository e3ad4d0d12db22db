/*
 * Heals the lowest-HP target owned by this turn taker by 3. Then, if Mainstay is active, Mainstay
 * must deal 3 melee damage to a target the player selects. The found target is passed from the
 * search to the heal through storedResults, and the two halves run in that fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class GoodHeroBadHeroCardController : SentinelCardController
	{
		public GoodHeroBadHeroCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => Mainstay.IsActive, () => Mainstay.Title + " is active.", () => Mainstay.Title + " is not active.");
			// Shows which of this player's targets currently has the lowest HP, which is the
			// target Play will heal.
			base.SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => c.Owner == TurnTaker, "your hero", useCardsSuffix: true, useCardsPrefix: false, "target", "targets"));
		}

		public override IEnumerator Play()
		{
			List<Card> storedResults = new List<Card>();
			// Searches only cards owned by this turn taker for the single lowest-HP target. If
			// none exists, storedResults stays empty and the heal is skipped.
			IEnumerator coroutine = FindTargetWithLowestHitPoints(1, (Card c) => c.Owner == TurnTaker, storedResults);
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
				// For example, if this player's targets are at 5 and 9 HP, the 5 HP target is
				// chosen and raised to 8.
				coroutine = GainHP(storedResults.FirstOrDefault(), 3);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			// The Mainstay check comes after the heal and does not depend on whether a target was
			// found above.
			if (Mainstay.IsActive)
			{
				// optional is false here, so a target must be picked if one is available.
				coroutine = SelectTargetAndDealDamage(Mainstay, 3, DamageType.Melee, optional: false);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			yield break;
		}
	}
}
