/*
 * Drives a two-sided villain character card: the front side cannot be destroyed, and a destroy
 * attempt on it flips the card instead, after which the maximum HP is changed to 100 and the
 * flipped side's triggers apply. AddSideTriggers registers a different trigger set for each side.
 * A card property keyed by PlayTopCardAfterDestroy limits the front side's play-on-destroy
 * response to once per turn. GetEndingResultType reports which side was up when the game ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
	public class GloomWeaverSkinWalkerCharacterCardController : VillainCharacterCardController
	{
		/// <summary>
		/// Key of the per-turn card property; once it is set, the front-side destroy trigger stays
		/// silent for the rest of the turn.
		/// </summary>
		private const string PlayTopCardAfterDestroy = "PlayTopCardAfterDestroy";

		/// <summary>
		/// Destruction is allowed only on the flipped side; on the front side the attempt reaches
		/// DestroyAttempted, which flips the card.
		/// </summary>
		public override bool CanBeDestroyed
		{
			get
			{
				return this.Card.IsFlipped;
			}
		}

		public GloomWeaverSkinWalkerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// The hint uses the same ranking of 2 as the end-of-turn attack and is shown only
			// while the front side is up.
			base.SpecialStringMaker.ShowNonVillainTargetWithLowestHP(2, 1).Condition = (() => { return !this.Card.IsFlipped; });
		}

		public override IEnumerator Play()
		{
			// If a non-villain card was already destroyed this turn before this card was played,
			// the once-per-turn response is marked as spent.
			if (base.HasBeenDestroyedThisTurn((Card c) => !c.IsVillain))
			{
				this.SetCardPropertyToTrueIfRealAction(PlayTopCardAfterDestroy);
			}

			yield return null;
		}

		public override void AddSideTriggers()
		{
			if (!this.Card.IsFlipped)
			{
				// Front side: after a non-villain target is destroyed, the villain deck's top card
				// is played. PlayCardResponse sets the property this criterion checks, so this
				// happens at most once per turn.
				base.AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.WasCardDestroyed && !d.CardToDestroy.Card.IsVillain && d.CardToDestroy.Card.IsTarget && !base.HasBeenSetToTrueThisTurn(PlayTopCardAfterDestroy), PlayCardResponse, TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null));
				// At the end of this turn taker's turn, the non-villain target ranked 2 by lowest
				// HP takes H - 1 melee damage; with H = 4 that is 3 damage.
				base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => base.DealDamageToLowestHP(base.Card, 2, (Card c) => !c.IsVillain, base.H - 1, DamageType.Melee, false, false, null, 1, null, null), TriggerType.DealDamage, null));
				if (base.IsGameAdvanced)
				{
					// Advanced mode: any damage from a villain source is increased by 1.
					Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.IsVillain;
					base.AddSideTrigger(this.AddIncreaseDamageTrigger(criteria, 1, null, null));
				}
				base.AddDefeatedIfMovedOutOfGameTriggers();
			}
			else
			{
				// Flipped side, start of turn: the predicate accepts every card, so each target
				// takes H infernal damage from this card.
				base.AddSideTrigger(base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => base.DealDamage(base.Card, (Card c) => true, base.H, DamageType.Infernal, false, false, null, null, null, false, null, null, false), TriggerType.DealDamage));
				// Each destroyed cultist makes the villain deck play its top card, with no
				// per-turn limit on this side.
				base.AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsCultist, (DestroyCardAction d) => this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(d), TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null));
				// Each destroyed target heals this card by 2.
				base.AddSideTrigger(base.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsTarget, (DestroyCardAction d) => this.GainHP(base.Card, 2), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null));
				// End of turn: each non-hero target takes H - 2 infernal damage; with H = 3 that
				// is 1.
				base.AddSideTrigger(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => base.DealDamage(this.Card, (Card c) => !c.IsHero, base.H - 2, DamageType.Infernal, false, false, null, null, null, false, null, null, false), TriggerType.DealDamage, null));
				base.AddDefeatedIfDestroyedTriggers(false);
				if (base.IsGameAdvanced)
				{
					// Advanced mode on the flipped side adds a second end-of-turn play of the
					// villain deck's top card.
					base.SideTriggers.Add(base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckResponse), TriggerType.PlayCard, null));
				}
			}
		}

		private IEnumerator PlayCardResponse(DestroyCardAction d)
		{
			this.SetCardPropertyToTrueIfRealAction(PlayTopCardAfterDestroy);

			IEnumerator PlayCardOnResponse = this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(d);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(PlayCardOnResponse);
			}
			else
			{
				base.GameController.ExhaustCoroutine(PlayCardOnResponse);
				yield return null;
			}
			yield break;
		}

		public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
		{
			if (!this.Card.IsFlipped)
			{
				// A front-side destroy attempt becomes a flip; on the flipped side this method
				// does nothing.
				IEnumerator FlipCardE = base.FlipCard(this, destroyCard.ActionSource, false, false);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(FlipCardE);
				}
				else
				{
					base.GameController.ExhaustCoroutine(FlipCardE);
					yield return null;
				}
			}

			yield break;
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			// The base flip handling runs first, then the maximum HP change.
			IEnumerator afterFlipCardImmediateResponse = base.AfterFlipCardImmediateResponse();
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(afterFlipCardImmediateResponse);
			}
			else
			{
				base.GameController.ExhaustCoroutine(afterFlipCardImmediateResponse);
				yield return null;
			}

			IEnumerator changeMaximumHPCoroutine = this.ChangeMaximumHP(base.Card, 100, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(changeMaximumHPCoroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(changeMaximumHPCoroutine);
				yield return null;
			}

			yield break;
		}

		protected override EndingResult GetEndingResultType()
		{
			// Ending on the front side counts as a premature victory; ending on the flipped side
			// counts as the villain destroyed.
			if (!this.Card.IsFlipped)
			{
				return EndingResult.PrematureVictory;
			}
			return EndingResult.VillainDestroyedVictory;
		}
	}
}
