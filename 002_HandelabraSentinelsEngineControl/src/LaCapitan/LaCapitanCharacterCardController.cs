/*
 * Controls the two sides of the villain character card. Unflipped, it puts hero cards destroyed by
 * villain sources under itself and damages the highest-HP hero at the end of each turn. At the
 * start of its turn it flips once 3 or more cards are under it. Flipped, villains heal by the
 * number of cards under it, damage to it triggers MoveUnderCardToTrashToPreventDamage while cards
 * remain, and it flips back at end of turn when none are left. Advanced and challenge games add a
 * once-per-round redirect, a start-of-turn destroy, and a crew play after flipping.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
	public class LaCapitanCharacterCardController : VillainCharacterCardController
    {
		/// <summary>
		/// Card property key that marks the redirect as used this round; both the redirect triggers
		/// and the special string read it.
		/// </summary>
		private const string WouldBeDealtDamage = "LaCapitanWouldBeDealtDamage";

		public LaCapitanCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowNumberOfCardsUnderCard(base.Card, () => true);
			base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1).Condition = (() => !this.Card.IsFlipped);
			// Shown only on the flipped side in advanced games, where the redirect rule applies.
			base.SpecialStringMaker.ShowIfElseSpecialString(() => !this.HasBeenSetToTrueThisRound(WouldBeDealtDamage), () => this.TurnTaker.Name + " has not yet redirected damage this round.", () => this.TurnTaker.Name + " has already redirected damage this round.", null).Condition = (() => this.Card.IsFlipped && this.IsGameAdvanced);
			base.SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1).Condition = (() => this.Card.IsFlipped && this.IsGameAdvanced);
			if (base.IsGameChallenge)
			{
				Func<Card, bool> crewCriteria = (Card c) => c.IsCrew;
				// In challenge games, shows how many crew cards are in the trash, which is the
				// pool the after-flip response picks from.
				base.SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria(crewCriteria, "crew"), null);
			}
		}

		public override void AddSideTriggers()
        {
            // Each branch registers only its own side's triggers; AddDefeatedIfDestroyedTriggers
            // below applies to both sides.
            if (!this.Card.IsFlipped)
            {
                // Flips only when at least 3 cards are under this card at the start of its turn;
                // with 2 cards nothing happens.
                this.AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.FlipCard(this, null, false, false), TriggerType.FlipCard, (PhaseChangeAction p) => Card.UnderLocation.Cards.Count() >= 3));

                // Requires a destroyed hero card, a villain card source, and a destination that
                // can still be changed, because the response only redirects where the card goes.
                Func<DestroyCardAction, bool> destroyCriteria = (DestroyCardAction d) => d.PostDestroyDestinationCanBeChanged && d.CardToDestroy.CanBeDestroyed && d.WasCardDestroyed && d.CardToDestroy.Card.IsHero && d.CardSource != null && d.CardSource.Card.IsVillain;
                this.AddSideTrigger(this.AddTrigger<DestroyCardAction>(destroyCriteria, (DestroyCardAction d) => this.PutUnderThisCardResponse(d), TriggerType.MoveCard, TriggerTiming.After));

                // Deals H - 1 projectile damage from the character card to the hero target with
                // the highest HP; with H = 4 that is 3.
                this.AddSideTrigger(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, H - 1, DamageType.Projectile), TriggerType.DealDamage));

                if (IsGameAdvanced)
                {
                    // In advanced games, the decision maker must destroy one hero ongoing or
                    // equipment card at the start of this turn.
                    this.AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria(c => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), false), TriggerType.DestroyCard));
                }
			}
            else
            {
                // Ignores its card argument and returns the current count of cards under this
                // card; with 2 cards under it, the heal amount is 2.
                Func<Card, int> X = (Card c) => Card.UnderLocation.Cards.Count();
                this.AddSideTrigger(this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => GainHP(DecisionMaker, (Card c) => c.IsVillain, X), TriggerType.GainHP));
                // Fires before damage with a positive amount that can be dealt to the character
                // card, and only while at least one card is under it.
                this.AddSideTrigger(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Amount > 0 && dd.CanDealDamage && dd.Target == CharacterCard && Card.UnderLocation.Cards.Count() > 0, (DealDamageAction dd) => this.MoveUnderCardToTrashToPreventDamage(this.CharacterCard, dd, true), TriggerType.WouldBeDealtDamage , TriggerTiming.Before));

                // Flips back at end of turn only when no cards are left under it.
                this.AddSideTrigger(this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => FlipCard(this), TriggerType.FlipCard, (PhaseChangeAction p) => Card.UnderLocation.Cards.Count() == 0));

                if (IsGameAdvanced)
				{
                    // Advanced games allow one redirect per round; the property key closes the
                    // trigger once it has been set this round.
                    this.AddSideTrigger(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && !HasBeenSetToTrueThisRound(WouldBeDealtDamage), dd => RedirectDamageResponse(dd), TriggerType.RedirectDamage, TriggerTiming.Before));
                    // For damage that cannot be redirected and was dealt, this still sets the
                    // flag, so the round's redirect chance is used up.
                    this.AddSideTrigger(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.Target == CharacterCard && !HasBeenSetToTrueThisRound(WouldBeDealtDamage) && !dd.IsRedirectable && dd.DidDealDamage, dd => { this.SetCardPropertyToTrueIfRealAction(WouldBeDealtDamage); return this.DoNothing(); }, TriggerType.Hidden, TriggerTiming.Before));
                }
			}

			AddDefeatedIfDestroyedTriggers(false);
		}

		private IEnumerator PutUnderThisCardResponse(DestroyCardAction d)
		{
			// Only changes where the destroyed card goes, placing it under this card, which adds
			// to the flip count.
			d.SetPostDestroyDestination(Card.UnderLocation);
			yield return null;
		}

		private IEnumerator RedirectDamageResponse(DealDamageAction dd)
		{
			// The flag is set first, so the round's redirect counts as used even if no non-villain
			// target is found.
			this.SetCardPropertyToTrueIfRealAction(WouldBeDealtDamage);

			List<Card> cards = new List<Card>();
			// Finds the single non-villain target with the highest HP.
			IEnumerator coroutine = this.FindTargetWithHighestHitPoints(1, (Card c) => !c.IsVillain, cards, null, false, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			Card redirectTarget = cards.FirstOrDefault<Card>();
			// With no non-villain target found, the damage is left unchanged.
			if (redirectTarget != null)
			{
				coroutine = this.RedirectDamage(dd, redirectTarget, false);
				if (base.UseUnityCoroutines)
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
			// Runs the base flip response first, and only then the challenge step.
			var coroutine = base.AfterFlipCardImmediateResponse();
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			if (base.IsGameChallenge)
			{
				IEnumerable<Card> crewCards = TurnTaker.Trash.Cards.Where((Card c) => c.IsCrew);
				if (crewCards.Count() > 0)
				{
					Card topCrew = null;
					// Keeps the first crew card with a strictly higher maximum HP, so ties go to
					// the earlier card in the trash: for maximum HP of 5, 7 and 7, the first 7 is
					// chosen.
					foreach (Card card in crewCards)
					{
						if (topCrew == null)
						{
							topCrew = card;
						}
						else if(card.MaximumHitPoints > topCrew.MaximumHitPoints)
						{
							topCrew = card;
						}
					}

					coroutine = this.SendMessage("The crew card with the highest HP in the villain trash is moved into play...");
					// Plays the chosen crew card after the message has been sent.
					var playCrewCoroutine = this.PlayCard(topCrew, true);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
						yield return base.GameController.StartCoroutine(playCrewCoroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
						base.GameController.ExhaustCoroutine(playCrewCoroutine);
						yield return null;
					}
				}
			}

			yield break;
		}
	}
}
