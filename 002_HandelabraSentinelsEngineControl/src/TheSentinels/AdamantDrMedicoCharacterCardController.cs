/*
 * Gives the hero character card a power that first lets the decision maker restore 1 HP to a hero
 * character card owned by this turn taker, then offers that hero an optional card draw. Each step
 * either runs as a Unity coroutine or is exhausted synchronously, and the heal always finishes
 * before the draw starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class AdamantDrMedicoCharacterCardController : SentinelHeroCharacterCardController
	{
		public AdamantDrMedicoCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		/// <summary>
		/// The index parameter is never read, so every power index runs the same heal-then-draw
		/// sequence.
		/// </summary>
		public override IEnumerator UsePower(int index = 0)
		{
			IEnumerator coroutine = GainHP(DecisionMaker, (Card c) => c.IsHeroCharacterCard && c.Owner == TurnTaker, 1);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// The draw is optional, so the player may decline it, but the heal above has already
			// happened either way.
			coroutine = DrawCard(HeroTurnTaker, optional: true);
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
