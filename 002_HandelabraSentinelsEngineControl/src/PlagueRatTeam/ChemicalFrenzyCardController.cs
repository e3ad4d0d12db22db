/*
 * For the duration of one play, every target the team character damages deals itself 1 melee
 * damage. It adds a temporary trigger, deals 1 toxic damage to each target, then removes the
 * trigger, so only damage from this play chains.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class ChemicalFrenzyCardController : CardController
	{
		public ChemicalFrenzyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Reset on each play, because the field persists on the controller between plays.
			_hasDealtSelfDamage = false;

			// Deal 1 toxic damage to each target.
			ITrigger trigger = AddTrigger((DealDamageAction dd) => dd.DamageSource.Card == CharacterCard && dd.DidDealDamage && !dd.DidDestroyTarget && dd.CardSource.CardController == this && (dd.Target != CharacterCard || _hasDealtSelfDamage == false), DealDamageAgainResponse, TriggerType.DealDamage, TriggerTiming.After);

			IEnumerator coroutine = DealDamage(CharacterCard, (Card c) => c.IsTarget, 1, DamageType.Toxic);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Removed after the toxic sweep, so later damage from the character does not chain.
			RemoveTrigger(trigger);
			yield break;
		}

		/// <summary>
		/// Once the character has damaged itself, the condition rejects further damage to it.
		/// Without this flag, its own melee self-damage could match the trigger again.
		/// </summary>
		private bool _hasDealtSelfDamage;
		private IEnumerator DealDamageAgainResponse(DealDamageAction dd)
		{
			// Has the character dealt damage to itself?
			if (dd.Target == this.CharacterCard)
			{
				// Set before the self-damage is dealt, so the flag is already true when that
				// damage is checked.
				this._hasDealtSelfDamage = true;
			}

			// The target just damaged deals itself 1 melee damage.
			if (dd.Target != null && dd.DidDealDamage)
			{
				IEnumerator coroutine = DealDamageToSelf((Card c) => c == dd.Target, 1, DamageType.Melee);

				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
		}
	}
}
