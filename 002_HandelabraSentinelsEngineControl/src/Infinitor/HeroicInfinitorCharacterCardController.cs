/*
 * Implements a heroic villain character card whose front side protects manifestations and wins the
 * game once none remain in play, and whose flipped side turns on the heroes. AddSideTriggers
 * registers a different trigger set depending on IsFlipped, and AskIfCardIsIndestructible decides
 * whether manifestations can be destroyed. On the front side, a destroy attempt flips the card
 * instead. AfterFlipCardImmediateResponse then sets maximum HP to 90, destroys the cards under the
 * character card, and uses the number destroyed to damage non-heroes and heal heroes. Advanced and
 * challenge games add extra triggers on each side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
	public class HeroicInfinitorCharacterCardController : VillainCharacterCardController
	{
		/// <summary>
		/// Only the flipped side can be destroyed; on the front side a destroy attempt is handled
		/// by DestroyAttempted, which flips the card.
		/// </summary>
		public override bool CanBeDestroyed
		{
			get
			{
				if (this.Card.IsFlipped)
				{
					return true;
				}
				return false;
			}
		}

		public HeroicInfinitorCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Registers this controller among those that make cards indestructible, so
			// AskIfCardIsIndestructible below is consulted for manifestations.
			this.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
		}

		public override void AddSideTriggers()
		{
			// Front-side triggers; the else branch holds the flipped-side set.
			if (!this.Card.IsFlipped) {
				//Reduce damage dealt to manifestations by 1
				this.AddSideTrigger(this.AddReduceDamageTrigger(c => c.IsManifestation, 1));

				//When there are no manifestations remaining in play, Infinitor and the heroes win
				this.AddSideTrigger(this.AddTrigger<GameAction>((GameAction a) => a.CardSource!=null && this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsManifestation).Count() == 0 , (GameAction a) => this.GameOver(EndingResult.AlternateVictory, "Infinitor and the heroes have subdued all the manifestations!"), Handelabra.Sentinels.Engine.Model.TriggerType.GameOver, TriggerTiming.After, ActionDescription.Unspecified, false, true, default(bool?), false, default(bool?), default(TriggerPriority?)));

				//Increase damage dealt by Infinitor by 1
				AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1));

				//When Infinitor deals damage to a manifestation that had 1 or fewer HP, move it under Infinitor
				this.AddSideTrigger(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DidDealDamage && dd.Target.IsManifestation && dd.DamageSource.IsSameCard(CharacterCard) && dd.TargetHitPointsBeforeBeingDealtDamage.HasValue && dd.TargetHitPointsBeforeBeingDealtDamage.Value <= 1,
				    (DealDamageAction dd) => this.MoveCard(dd.Target, this.CharacterCard.UnderLocation), Handelabra.Sentinels.Engine.Model.TriggerType.MoveCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, default(bool?), false, default(bool?), default(TriggerPriority?)));

				//At the end of your turn, select a manifestation and deal it 2 lightning damage.
				this.AddSideTrigger(this.AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.SelectTargetAndDealDamage(this.CharacterCard, 2, Handelabra.Sentinels.Engine.Model.DamageType.Lightning, false, false, c => c.IsManifestation, null, null, false, false, null, null, false, null, null), Handelabra.Sentinels.Engine.Model.TriggerType.DealDamage, (System.Func<PhaseChangeAction, bool>) null));

				//If Infinitor is moved out of the game, he is defeated.
				this.AddDefeatedIfMovedOutOfGameTriggers();

				//Increase damage dealt to Infinitor by 2
				if (IsGameAdvanced)
				{
					AddSideTrigger(AddIncreaseDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard, 2));
				}

				if (IsGameChallenge)
				{
					// In challenge games, each start of this turn reveals the top deck card
					// through ChallengeStartOfTurnResponse.
					AddSideTrigger(AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, ChallengeStartOfTurnResponse, new[] { TriggerType.PlayCard, TriggerType.ShuffleDeck, TriggerType.GainHP }));
				}
			} else {
				// Uses Before timing, so the 4 HP gain in GainHPResponse happens before the
				// manifestation is on the table.
				AddSideTriggers(AddTargetEntersPlayTrigger(c => c.IsManifestation, GainHPResponse, new Handelabra.Sentinels.Engine.Model.TriggerType[] { Handelabra.Sentinels.Engine.Model.TriggerType.GainHP }, TriggerTiming.Before));

				// The After trigger then destroys the entering manifestation. In Advanced games
				// AskIfCardIsIndestructible still returns true for manifestations, so this
				// destruction does not take effect there.
				AddSideTriggers(AddTargetEntersPlayTrigger(c => c.IsManifestation, (Card c) => DestroyCard(c), new Handelabra.Sentinels.Engine.Model.TriggerType[] { Handelabra.Sentinels.Engine.Model.TriggerType.DestroyCard }, TriggerTiming.After));

				//At the end of your turn, Infinitor deals 2 energy damage to each non-villain target.
				this.AddSideTrigger(this.AddEndOfTurnTrigger((Handelabra.Sentinels.Engine.Model.TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DealDamageResponse(p), Handelabra.Sentinels.Engine.Model.TriggerType.DealDamage, (System.Func<PhaseChangeAction, bool>) null));

				//If Infinitor is destroyed, he and the heroes lose the game. 
				this.AddDefeatedIfDestroyedTriggers(false);

				//Damage dealt by villain targets is irreducible and cannot be redirected.
				if (IsGameChallenge)
				{
					// Only sources that are both villain and targets qualify, so damage from
					// villain cards that are not targets is unaffected.
					AddSideTrigger(AddMakeDamageIrreducibleTrigger(dd => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget));
					AddSideTrigger(AddMakeDamageNotRedirectableTrigger(dd => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget));
				}
			}
		}

		/// <summary>
		/// Deals 2 energy damage to each non-villain target and records the results. Then each
		/// target that actually took damage deals itself 2 psychic damage. Targets whose damage was
		/// prevented fail the DidDealDamage filter and are skipped.
		/// </summary>
		private IEnumerator DealDamageResponse(PhaseChangeAction a)
		{
			List<DealDamageAction> storedResults = new List<DealDamageAction>();
			// storedResults collects one DealDamageAction per hit; the second step reads it to
			// find which targets were damaged.
			IEnumerator coroutine = DealDamage(CharacterCard, (Card c) => !c.IsVillain, 2, DamageType.Energy, false, false, storedResults);
			// UseUnityCoroutines chooses between handing the coroutine to the game controller and
			// running it to completion at once with ExhaustCoroutine. The same pattern repeats
			// after every step in this class.
			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// The predicate is evaluated against storedResults after the first coroutine has
			// finished. That is why the first step must fully complete before this call.
			coroutine = DealDamageToSelf((Card c) => storedResults.Where((DealDamageAction dd) => dd.DidDealDamage).Select((DealDamageAction dd) => dd.Target).Contains(c), 2, DamageType.Psychic, true);
			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		/// <summary>
		/// Announces the heal and the destruction, then gives the character card 4 HP. The
		/// destruction itself is carried out by the separate After trigger registered in
		/// AddSideTriggers.
		/// </summary>
		private IEnumerator GainHPResponse(Card c)
		{
			IEnumerator messageRoutine = SendMessage("A manifestation card is entering play. " + this.CharacterCard.Title + " will gain 4 HP and the manifestation is destroyed.");
			IEnumerator coroutine = this.GainHP(this.CharacterCard, 4);
			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(messageRoutine);
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(messageRoutine);
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		public override bool AskIfCardIsIndestructible(Card card)
		{
			//Manifestations are indestructible while this card is not flipped, or in Advanced mode
			if (card.IsManifestation && (!CharacterCard.IsFlipped || IsGameAdvanced))
				return true;
			// Non-manifestations are never made indestructible by this controller. Once flipped in
			// a non-Advanced game, manifestations lose protection too, which the flipped side's
			// destroy trigger depends on.
			return false;
		}

		public override IEnumerator DestroyAttempted(DestroyCardAction action)
		{
			//An attempt to destroy Infinitor flips him.
			if (!CharacterCard.IsFlipped) {
				// When already flipped, nothing happens here; CanBeDestroyed is then true, so
				// destruction proceeds normally.
				IEnumerator coroutine = this.FlipCard(this);
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			// The base response runs first. The remaining steps apply only if the card is now on
			// its flipped side, so flipping back to the front does nothing extra.
			IEnumerator coroutine = base.AfterFlipCardImmediateResponse();
			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			if (this.CharacterCard.IsFlipped)
			{
				//Move Infinitor's hit point total to 90HP.
				coroutine = ChangeMaximumHP(CharacterCard, 90, true);
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				//Destroy all cards under Infinitor.
				List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
				// Destroys every card in the character card's under location, such as
				// manifestations moved there by the front-side damage trigger. Results are stored
				// so the count can be read afterwards.
				coroutine = base.DestroyCards(base.DecisionMaker, (Card c) => c.Location == CharacterCard.UnderLocation, true, storedResults);
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// With nothing under the card, no damage or healing happens.
				if (base.DidDestroyCards(storedResults))
				{
					// X is the number of cards actually destroyed. For example, 3 destroyed cards
					// means 3 energy damage to each non-hero target and 3 HP to each hero target.
					int X = base.GetNumberOfCardsDestroyed(storedResults);
					coroutine = DealDamage(CharacterCard, (Card c) => !c.IsHero, X, DamageType.Energy);
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					coroutine = GainHP(base.DecisionMaker, (Card c) => c.IsHero, X);
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// Reveals the top card of this deck. A manifestation is played. Any other card is shuffled
		/// back into the deck, and every manifestation is restored to its maximum HP. An empty deck
		/// reveals nothing, and the step is skipped.
		/// </summary>
		private IEnumerator ChallengeStartOfTurnResponse(PhaseChangeAction p)
		{
			List<Card> storedResults = new List<Card>();
			IEnumerator coroutine = RevealCards(TurnTaker.Deck, 1, storedResults);
			if (UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			Card revealed = storedResults.FirstOrDefault();
			if (revealed != null)
			{
				if (revealed.IsManifestation)
				{
					coroutine = PlayCard(revealed);
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
				else
				{
					coroutine = ShuffleCardIntoLocation(DecisionMaker, revealed, TurnTaker.Deck, false);
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
					// Reads MaximumHitPoints.Value, so each manifestation matched here is expected
					// to have a maximum HP.
					coroutine = SetHP(DecisionMaker, (Card c) => c.IsManifestation, (Card c) => c.MaximumHitPoints.Value);
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// A flipped card reports VillainDestroyedVictory; the front side reports PrematureVictory.
		/// </summary>
		protected override EndingResult GetEndingResultType()
		{
			if (Card.IsFlipped)
				return EndingResult.VillainDestroyedVictory;
			else
				return EndingResult.PrematureVictory;
		}
	}
}
