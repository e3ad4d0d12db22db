/*
 * When played, Tachyon's player picks one target for Tachyon to deal 1 melee damage to, and then
 * draws a card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class NimbleStrikeCardController : CardController {
		public NimbleStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override IEnumerator Play() {
			IEnumerator damageE = SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Melee);

			// Both enumerators are created up front but do nothing until they are run, so the
			// damage still resolves fully before the draw.
			IEnumerator drawE = this.DrawCard();

			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(damageE);
				yield return base.GameController.StartCoroutine(drawE);
			} else {
				base.GameController.ExhaustCoroutine(damageE);
				base.GameController.ExhaustCoroutine(drawE);
				yield return null;
			}
			yield break;
		}
	}
}
