/*
 * When played, Tachyon's character card deals 1 melee damage to each card the predicate accepts,
 * meaning every non-hero one.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class AcceleratedAssaultCardController : CardController {
		public AcceleratedAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override IEnumerator Play() {
			IEnumerator dealDamageE = base.DealDamage(CharacterCard, (Card card) => !card.IsHero, 1, DamageType.Melee, false, false, null, null, null, false, null, null, false);

			// Under Unity the engine runs and awaits the coroutine; otherwise it is drained
			// synchronously before a single null is yielded.
			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(dealDamageE);
			} else {
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			yield break;
		}
	}
}
