/*
 * When played, every player draws a card, and then Tachyon's player chooses a card from their hand
 * and plays it.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class FleetOfFootCardController : CardController {
		public FleetOfFootCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override IEnumerator Play() {
			IEnumerator e = EachPlayerDrawsACard();
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(e);
			} else {
				GameController.ExhaustCoroutine(e);
				yield return null;
			}

			// The draw has already run to completion, so a card Tachyon's player just drew is in
			// hand and can be picked here.
			e = SelectAndPlayCardFromHand(HeroTurnTakerController);
			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(e);
			} else {
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			yield break;
		}
	}
}
