/*
 * Gives its owner one extra card play in the play-card phase. The trigger covers the owner's turns
 * while the card is in play, and Play adds the extra play at once.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class HUDGogglesCardController : CardController {
		public HUDGogglesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override void AddTriggers() {
			// Only this card's own turn taker gets the bonus, which is 1 extra play each time.
			this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == this.TurnTaker, Phase.PlayCard, 1);
		}

		public override IEnumerator Play() {
			IEnumerator additionalPlayE = this.AddAdditionalPhaseActionPlay(Phase.PlayCard, 1);

			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(additionalPlayE);
			} else {
				base.GameController.ExhaustCoroutine(additionalPlayE);
				yield return null;
			}
			yield break;
		}

		public override bool DoesHaveActivePlayMethod {
			get {
				return false;
			}
		}
	}
}
