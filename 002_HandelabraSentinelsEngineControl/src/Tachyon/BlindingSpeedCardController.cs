/*
 * When played, Tachyon's player chooses one card that matches the criteria, which accepts any
 * environment or ongoing card, and destroys it.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class BlindingSpeedCardController : CardController {
		public BlindingSpeedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override IEnumerator Play() {
			IEnumerator destroyE = base.SelectAndDestroyCard(this.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment || c.IsOngoing, "environment or ongoing", true, false, null, null), false, null);

			// Either branch finishes the destruction before Play ends; only the Unity path yields
			// the running coroutine to the engine.
			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(destroyE);
			} else {
				base.GameController.ExhaustCoroutine(destroyE);
				yield return null;
			}
			yield break;
		}
	}
}
