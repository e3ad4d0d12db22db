/*
 * Gives its owner an extra card play and an extra draw in their turns. Play applies them at once,
 * and triggers apply them afterwards while the card stays in play. At the start of each of the
 * owner's turns, either Tachyon deals herself 2 sonic damage or this card is destroyed.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class PushingTheLimitsCardController : CardController {
		public PushingTheLimitsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		public override void AddTriggers() {
			this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == this.TurnTaker, Phase.PlayCard, 1);

			this.AddAdditionalPhaseActionTrigger((TurnTaker tt) => tt == this.TurnTaker, Phase.DrawCard, 1);

			// The trigger type list declares both outcomes the response can produce, damage and
			// destruction.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageOrDestroyThisCardResponse(p, base.CharacterCard, base.CharacterCard, 2, DamageType.Sonic, false), new TriggerType[] {
				TriggerType.DealDamage,
				TriggerType.DestroyCard
			});
		}

		public override IEnumerator Play() {
			// Play grants the play bonus before the draw bonus, and each bonus is 1.
			IEnumerator playE = this.AddAdditionalPhaseActionPlay(Phase.PlayCard, 1);

			IEnumerator drawE = this.AddAdditionalPhaseActionPlay(Phase.DrawCard, 1);

			if (base.UseUnityCoroutines) {
				yield return base.GameController.StartCoroutine(playE);
				yield return base.GameController.StartCoroutine(drawE);
			} else {
				base.GameController.ExhaustCoroutine(playE);
				base.GameController.ExhaustCoroutine(drawE);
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
