/*
 * When played, Tachyon's player draws 3 cards and then picks 2 cards from hand to discard.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class QuickInsightCardController : CardController {
		public QuickInsightCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override IEnumerator Play() {
			IEnumerator drawE = DrawCards(HeroTurnTakerController, 3);

			IEnumerator discardE = SelectAndDiscardCards(HeroTurnTakerController, 2);

			// Drawing finishes before discarding starts, so the 2 discards can be chosen from
			// among the 3 cards just drawn.
			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(drawE);
				yield return base.GameController.StartCoroutine(discardE);
			} else {
				base.GameController.ExhaustCoroutine(drawE);
				base.GameController.ExhaustCoroutine(discardE);
				yield return null;
			}
			yield break;
		}
	}
}
