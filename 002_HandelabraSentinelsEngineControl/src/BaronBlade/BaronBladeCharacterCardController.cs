/*
 * Runs the Baron Blade villain character card across its two sides. While the front side is up the
 * card cannot be destroyed: a destroy attempt flips it instead, and at the start of each villain
 * turn a trash of 15 or more cards ends the game as a defeat. AfterFlipCardImmediateResponse
 * resets the card for its back side. On the back side, AddSideTriggers adds end-of-turn damage and
 * lets the card be defeated by destruction. Advanced adds a front-side discard and back-side
 * damage reduction, and Challenge keeps the trash count and its game-over check active after the
 * flip.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	public class BaronBladeCharacterCardController : VillainCharacterCardController
	{
		public BaronBladeCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// In Challenge games the trash count is always listed. Otherwise it is hidden once the
			// card flips, since only Challenge keeps the 15-card loss on the back side.
			SpecialString trashSpecialString = SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => true), () => true);
            if (!base.IsGameChallenge)
            {
                trashSpecialString.Condition = () => !CharacterCard.IsFlipped;
            }
            // The highest-HP hero target is listed only on the back side, where the end-of-turn
            // damage is aimed by highest HP.
            SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = () => base.CharacterCard.IsFlipped;
		}

        /// <summary>
        /// Only the flipped side reports itself destroyable. A destroy attempt on the front side is
        /// turned into a flip by DestroyAttempted.
        /// </summary>
        public override bool CanBeDestroyed
        {
            get
            {
                return base.CharacterCard.IsFlipped;
            }
        }

        public override void AddSideTriggers()
		{
			// Triggers are chosen by the side currently up, so each side gets its own set. The
			// trash-count check is registered on the front side always and on the back side only
			// in Challenge.
			if (!base.Card.IsFlipped)
			{
                // At the start of the villain turn: get to 15 and lose.
				this.SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartVillainTurnResponse, TriggerType.GameOver));
                if (base.IsGameAdvanced)
                {
                    // At the end of the villain turn, [Advanced] discard the top H - 2 cards of the villain deck.
                    this.SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, AdvancedEndVillainTurnResponse, TriggerType.DiscardCard));
                }

                //destroyed when moved out of play area y removing this only (i.e. not flipping)
                AddDefeatedIfMovedOutOfGameTriggers();
            }
            else
            {
                //at the end of turn, deal the H hero targets with the highest HP 1 energy damage.
                SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlippedEndVillainTurnResponse, TriggerType.DealDamage));
                if (base.GameController.Game.IsAdvanced)
                {
                    // Reduce damage dealt to this card by 1.
                    this.SideTriggers.Add(AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1));
                }
                //destroyed when HP = 0
                AddDefeatedIfDestroyedTriggers(false);
                // This reuses the front side's start-of-turn check, so in Challenge a trash of 15
                // still ends the game after the flip. The flip does not empty the trash in
                // Challenge, so the count carries over.
                if (base.IsGameChallenge)
                {
                    // If there are 15 cards in Baron Blade's trash, he wins.
                    this.SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartVillainTurnResponse, TriggerType.GameOver));
                }

            }
		}

        public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
            // When Baron Blade would be destroyed, flip him to side B instead.
            if (!Card.IsFlipped)
            {
                // The flip is credited to the source of the destroy action. When the card is
                // already flipped, nothing is done here.
                IEnumerator flipCoroutine = FlipCard(this, destroyCard.ActionSource);
                // Every step in this class follows the same pattern. Under Unity the coroutine is
                // started and awaited; otherwise it is run to completion at once and a single null
                // is yielded so the method stays an iterator.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipCoroutine);
                    yield return null;
                }
            }

        }

		public override IEnumerator Play()
		{
			// Putting the character card into play has no effect of its own.
			yield return null;
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			// Call the base implementation of flipping a card.
			IEnumerator baseCoroutine = base.AfterFlipCardImmediateResponse();
			// The base flip handling runs first, before the HP change and the deck reset.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(baseCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(baseCoroutine);
				yield return null;
			}

			// Restore Baron Blade to 30 HP.
			IEnumerator restoreHP = ChangeMaximumHP(Card, 30, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(restoreHP);
			}
			else
			{
				GameController.ExhaustCoroutine(restoreHP);
				yield return null;
			}

			// [NORMAL] Move all cards from the villain trash into the villain deck.
			if (!base.IsGameChallenge)
			{
				// A snapshot of the trash is iterated, because each MoveCard takes a card out of
				// TurnTaker.Trash and would otherwise change the sequence being walked.
				List<Card> cardsList = new List<Card>(TurnTaker.Trash.Cards);
				foreach (Card card in cardsList)
				{
					IEnumerator move = MoveCard(card, TurnTaker.Deck, isPutIntoPlay: false, showMessage: true);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(move);
					}
					else
					{
						GameController.ExhaustCoroutine(move);
						yield return null;
					}
				}
			}

			// [HACK] Baron Blade decks can have more than one Mobile Defense Platform in them. Here we remove any.
			List<Card> baronBladeCards = GameController.FindCardsWhere(card => card.Identifier == "MobileDefensePlatform" && card.Location != TurnTaker.Trash).ToList();
			// Every Mobile Defense Platform outside the trash is matched. Copies in play have
			// their triggers removed before the move, and copies under another card are left where
			// they are. In Normal mode the trash has already been emptied into the deck, so the
			// platforms moved here stay in the trash and are not shuffled back in.
			foreach (Card mdp in baronBladeCards)
			{
				if (mdp.IsInPlay)
				{
					GameController.FindCardController(mdp).RemoveAllTriggers(true, true, true, false, false);
				}
				if (!mdp.IsUnderCard)
				{
					IEnumerator move = MoveCard(mdp, TurnTaker.Trash, isPutIntoPlay: false, showMessage: true);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(move);
					}
					else
					{
						GameController.ExhaustCoroutine(move);
						yield return null;
					}
				}
			}

			// [NORMAL] Shuffle the villain deck.
			if (!base.IsGameChallenge)
			{
				// Shuffling only in Normal mode matches the trash being returned to the deck. In
				// Challenge the deck keeps its order.
				IEnumerator shuffle = ShuffleDeck(DecisionMaker, TurnTaker);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(shuffle);
				}
				else
				{
					GameController.ExhaustCoroutine(shuffle);
					yield return null;
				}
			}
		}

		private IEnumerator AdvancedEndVillainTurnResponse(PhaseChangeAction phaseChange)
		{
			// H comes from the game; for example, H = 5 discards up to 3 cards. An H of 2 or less
			// gives zero or a negative amount, so the loop never runs and no message is sent.
			int amount = GameController.Game.H - 2;
			int numberOfCardsDiscarded = 0;

			for (int i = 0; i < amount; i++)
			{
				// An empty deck skips the discard without ending the loop, so the count reflects
				// only cards actually discarded.
				if (TurnTaker.Deck.TopCard != null)
				{
					IEnumerator discard = DiscardTopCard(TurnTaker.Deck);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(discard);
					}
					else
					{
						GameController.ExhaustCoroutine(discard);
						yield return null;
					}
					numberOfCardsDiscarded++;
				}
			}

			if (numberOfCardsDiscarded > 0) {
				// The singular is used for exactly one card, e.g. "discarded 1 card" versus
				// "discarded 3 cards".
				string cardDescription = (numberOfCardsDiscarded == 1) ? "card" : "cards";
				IEnumerator message = GameController.SendMessageAction($"Baron Blade discarded {numberOfCardsDiscarded} {cardDescription} from his deck!", Priority.Medium, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(message);
					yield return null;
				}
			}
		}

		private IEnumerator FlippedEndVillainTurnResponse(PhaseChangeAction phaseChange)
		{
			// Damage is sourced from this character card, limited to hero targets and typed as
			// energy.
			IEnumerator damage = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, H, DamageType.Energy);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(damage);
			}
			else
			{
				GameController.ExhaustCoroutine(damage);
				yield return null;
			}
		}

		private IEnumerator StartVillainTurnResponse(PhaseChangeAction phaseChange)
		{
            // Every card in the trash is counted regardless of kind. At 15 or more the game ends,
            // and at exactly 14 only a warning is sent, one card short of the loss. For example,
            // 13 cards produce no message at all.
            int trashCount = GetNumberOfCardsInBaronBladesTrash();
            if (trashCount >= 15)
            {
                string defeatString = "Baron Blade's Terralunar Impulsion Beam activates, pulling the moon into the earth.";
                IEnumerator message = SendMessage(defeatString, Priority.Critical, null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }

				// End of the game.
                IEnumerator gameOver = GameOver(EndingResult.AlternateDefeat, defeatString);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(gameOver);
                }
                else
                {
                    GameController.ExhaustCoroutine(gameOver);
                    yield return null;
                }
            }
            else if(trashCount == 14)
            {
				IEnumerator warning = SendMessage("Warning: Baron Blade has 14 cards in his trash...", Priority.Medium, null, true);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(warning);
				}
				else
				{
					GameController.ExhaustCoroutine(warning);
					yield return null;
				}
			}

			yield return null;
		}

        private int GetNumberOfCardsInBaronBladesTrash()
        {
            return TurnTaker.Trash.Cards.Count<Card>();
        }

        /// <summary>
        /// When the game ends, a flipped card means the villain was beaten by destruction. An
        /// unflipped card yields a premature victory, as when the front side leaves the game.
        /// </summary>
        protected override EndingResult GetEndingResultType()
        {
            if (Card.IsFlipped)
            {
                return EndingResult.VillainDestroyedVictory;
            }
            else
            {
                return EndingResult.PrematureVictory;
            }
        }

    }
}
