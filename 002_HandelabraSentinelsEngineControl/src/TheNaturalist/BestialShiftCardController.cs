/*
 * Resolves one optional effect for each active Naturalist form, in the order gazelle, rhinoceros,
 * crocodile, asking before each one. Gazelle gains 3 HP and then uses a power. Rhinoceros reduces
 * damage to the character card by 1 until the next turn starts. Crocodile deals 3 toxic damage to
 * a chosen target and then uses a power. The forms are checked independently, so several blocks
 * run when several forms are active, and a message is sent when none is.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class BestialShiftCardController : NaturalistCardController
	{
		public BestialShiftCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Becomes true as soon as any form block is entered, even if the player then declines
			// its effect, so the message is sent only when no form is active.
			bool formAvailable = false;

			if (IsGazelle) {
				formAvailable = true;
				// ShouldActivateEffect reports its answer by appending to this list, because a
				// coroutine cannot return a value.
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = ShouldActivateEffect(GAZELLE, storedResults);

				if (base.UseUnityCoroutines) {
					yield return base.GameController.StartCoroutine(coroutine);
				} else {
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				if (IsTrue(storedResults))
				{
					coroutine = GainHP(CharacterCard, 3);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					// The form is read again after gaining HP because that step can change which
					// forms count as active; the power is used only if gazelle still holds.
					if (IsGazelle) {
						coroutine = SelectAndUsePower(DecisionMaker);
						if (base.UseUnityCoroutines) {
							yield return base.GameController.StartCoroutine(coroutine);
						} else {
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}
			}

			// Read at this point, not at the start of Play, so a form change made by the gazelle
			// block's power affects whether this block runs.
			if (IsRhinoceros) {
				formAvailable = true;
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = ShouldActivateEffect(RHINOCEROS, storedResults);

				if (base.UseUnityCoroutines) {
					yield return base.GameController.StartCoroutine(coroutine);
				} else {
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				if (IsTrue(storedResults)) {
					ReduceDamageStatusEffect reduceEffect = new ReduceDamageStatusEffect(1);
					reduceEffect.TargetCriteria.IsSpecificCard = CharacterCard;
					// Lasts until the start of this hero's next turn, so a 4-damage hit to the
					// character card becomes 3 until then.
					reduceEffect.UntilStartOfNextTurn(TurnTaker);
					coroutine = AddStatusEffect(reduceEffect);
					if (base.UseUnityCoroutines) {
						yield return base.GameController.StartCoroutine(coroutine);
					} else {
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}

			if (IsCrocodile) {
				formAvailable = true;
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = ShouldActivateEffect(CROCODILE, storedResults);

				if (base.UseUnityCoroutines) {
					yield return base.GameController.StartCoroutine(coroutine);
				} else {
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				if (IsTrue(storedResults)) {
					coroutine = SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Toxic);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					// Same re-check as for gazelle, because the damage or anything it sets off may
					// have changed the active forms.
					if (IsCrocodile) {
						coroutine = SelectAndUsePower(DecisionMaker);
						if (base.UseUnityCoroutines) {
							yield return base.GameController.StartCoroutine(coroutine);
						} else {
							base.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
					}
				}
			}

			if (!formAvailable) {
				IEnumerator sendMessage = SendMessage(TurnTaker.Name + " cannot currently activate any form effects.");
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(sendMessage);
				}
				else
				{
					GameController.ExhaustCoroutine(sendMessage);
					yield return null;
				}
				yield break;
			}
			yield break;
		}
	}
}
