/*
 * Turns this hero's damage into damage against every non-hero target. Two Before triggers catch
 * it: one on the damage action itself and one on the target-selection decision for that damage, so
 * the switch can happen before a target is picked. Both call one response, which cancels the
 * caught action, keeps the damage it would have dealt in a property, and replays that amount, type
 * and irreducibility from the hero character card against all non-hero targets.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
	public class JackHandleCardController : ToolCardController
	{
		public JackHandleCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.AllowFastCoroutinesDuringPretend = false;
		}

		public override void AddTriggers()
		{
			// Only the first copy in play reacts, so duplicates don't each redirect. Damage whose
			// card source is this card is excluded, so the replayed damage from the response
			// doesn't trigger again.
			this.AddTrigger<DealDamageAction>((DealDamageAction dd) => this.IsFirstOrOnlyCopyOfThisCardInPlay() && dd.DamageSource != null && dd.DamageSource.IsSameCard(base.CharacterCard) && dd.CardSource.Card.Identifier != base.Card.Identifier, new Func<DealDamageAction, IEnumerator>(this.DealDamageToAllResponse), new TriggerType[]
			{
				TriggerType.CancelAction,
				TriggerType.DealDamage
			}, TriggerTiming.Before, null, false, true, null, false, null, null);

			// Catches the choice of a target for this hero's damage and cancels it before a target
			// is picked; decisions made by this card itself are excluded.
			this.AddTrigger<MakeDecisionAction>((MakeDecisionAction d) => this.IsFirstOrOnlyCopyOfThisCardInPlay() && d.Decision != null && d.Decision is SelectTargetDecision && (d.Decision as SelectTargetDecision).DamageSource != null && (d.Decision as SelectTargetDecision).DamageSource.IsSameCard(base.CharacterCard) && (d.CardSource == null || d.CardSource.Card != base.Card), (MakeDecisionAction d) => this.DealDamageToAllResponse(d), new TriggerType[]
			{
				TriggerType.CancelAction,
				TriggerType.DealDamage
			}, TriggerTiming.Before, null, false, true, null, false, null, null);         
		}

		private IEnumerator DealDamageToAllResponse(GameAction action)
		{
			if (action is DealDamageAction)
			{
				// For a damage action the action is the damage itself; for a decision, the damage
				// is the one the selection decision was going to fill in.
				this.DealDamageAction = (DealDamageAction)action;
			}
			else
			{
				this.DealDamageAction = ((action as MakeDecisionAction).Decision as SelectTargetDecision).DealDamageAction;
			}
			IEnumerator cancelAction = this.CancelAction(action, false, false);
			IEnumerator sendMessage = base.SendMessage(string.Concat(new string[]
			{
				this.Card.Title,
				" causes ",
				this.DealDamageAction.DamageSource.TitleOrName,
				" to deal damage to all non-hero targets!"
			}), Priority.Low, null, true);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(cancelAction);
				// The message is left out when the triggering card source has the identifier
				// DualCrowbars; with no card source it is always sent.
				if (action.CardSource == null || action.CardSource.Card.Identifier != "DualCrowbars")
				{
					yield return this.GameController.StartCoroutine(sendMessage);
				}
			}
			else
			{
				this.GameController.ExhaustCoroutine(cancelAction);
				if (action.CardSource == null || action.CardSource.Card.Identifier != "DualCrowbars")
				{
					this.GameController.ExhaustCoroutine(sendMessage);
				}
				yield return null;
			}
			// The cancel runs in every case, but the replacement damage is dealt only when this is
			// a real action.
			if (base.IsRealAction())
			{
				// The original card source and power are registered for the whole replay and
				// removed afterwards in reverse order.
				CardSource associatedCardSource = this.DealDamageAction.CardSource;
				this.AddAssociatedCardSource(associatedCardSource);
				Power power = this.DealDamageAction.CardSource.PowerSource;
				this.AddPowerInUse(power);
				// Results go into the original action's list, created if missing, so they sit on
				// the same list the original damage would have used.
				if (this.DealDamageAction.StoredResults == null)
				{
					this.DealDamageAction.StoredResults = new List<DealDamageAction>();
				}
				// Only the first status-effect response, if any, carries over to the new damage.
				Func<DealDamageAction, IEnumerator> responseDamage = ((this.DealDamageAction.StatusEffectResponses == null) ? ((Func<DealDamageAction, IEnumerator>)null) : this.DealDamageAction.StatusEffectResponses.FirstOrDefault<Func<DealDamageAction, IEnumerator>>());
				// Example: a power meant to deal 3 irreducible melee to one target instead deals 3
				// irreducible melee from the hero character to each non-hero target.
				IEnumerator dealDamageResult = base.DealDamage(this.CharacterCard, (Card c) => !c.IsHero, this.DealDamageAction.Amount, this.DealDamageAction.DamageType, this.DealDamageAction.IsIrreducible, false, this.DealDamageAction.StoredResults, null, responseDamage, false, null, null, false);
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(dealDamageResult);
				}
				else
				{
					this.GameController.ExhaustCoroutine(dealDamageResult);
					yield return null;
				}
				this.RemovePowerInUse(power);
				this.RemoveAssociatedCardSource(associatedCardSource);
			}

			yield break;
		}

		/// <summary>
		/// Holds the damage being redirected from the start of the response until the replay; each
		/// new trigger overwrites it.
		/// </summary>
		private DealDamageAction DealDamageAction { get; set; }
	}
}
