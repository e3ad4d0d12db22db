/*
 * Lets the decision maker restore 1 HP to a hero card. Then, if TheIdealist is active, TheIdealist
 * deals 2 psychic damage to the villain targets matched by IsVillain.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class PositiveEnergyCardController : SentinelCardController
	{
		public PositiveEnergyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => TheIdealist.IsActive, () => TheIdealist.Title + " is active.", () => TheIdealist.Title + " is not active.");
		}

		public override IEnumerator Play()
		{
			// The criteria accept any hero card, not only cards owned by this turn taker.
			IEnumerator coroutine = GainHP(DecisionMaker, (Card c) => c.IsHero, 1);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// The heal above happens regardless of TheIdealist; only the damage depends on this
			// check.
			if (TheIdealist.IsActive)
			{
				coroutine = DealDamage(TheIdealist, (Card c) => IsVillain(c), 2, DamageType.Psychic);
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
