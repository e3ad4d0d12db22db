using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBlade
{
	/// <summary>
	/// Mad Bomber variant: villain targets are stored under the character card, where they are
	/// treated as out of play and cannot be destroyed, and they feed the start-of-turn damage.
	/// </summary>
	public class MadBomberBladeCharacterCardController : VillainCharacterCardController
	{
		public MadBomberBladeCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNumberOfCardsUnderCard(Card).Condition = () => base.Card.IsFlipped == false;
            // Registered as a card that can make other cards indestructible, so the engine asks
            // AskIfCardIsIndestructible.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
            SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = () => !base.Card.IsFlipped;
		}

		public override bool CanBeDestroyed
        {
            get
            {
                return base.CharacterCard.IsFlipped;
            }
        }

        /// <summary>
        /// Added in AddTriggers, not AddSideTriggers, so the Challenge reduction of 2 applies on
        /// both sides.
        /// </summary>
        public override void AddTriggers()
        {
            base.AddTriggers();
            if (base.IsGameChallenge)
            {
                this.AddReduceDamageTrigger((Card c) => c == this.Card, 2);
            }
        }

		public override void AddSideTriggers()
		{
			if (!base.Card.IsFlipped)
			{
				// [HACK] Cards under this card do not count as in play.
				Card.UnderLocation.OverrideIsInPlay = false;

				// Whenever a villain target enters play, put it under Baron Blade's Character Card and play the top card of the villain deck.
				base.AddSideTriggers(AddTargetEntersPlayTrigger((Card c) => c.IsVillain, PlayVillainTargetResponse, new[] { TriggerType.MoveCard, TriggerType.PlayCard }, TriggerTiming.After));

				// At the start of the villain turn, Baron Blade deals each non-villain target 1 fire damage per card under his character card.
				this.SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, StartVillainTurnResponse, TriggerType.DealDamage));

				//[ADVANCED] At the end of the villain turn, move the top H - 2 cards of the villain deck under Baron Blade's character card.
				if (base.GameController.Game.IsAdvanced)
				{
					this.SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, AdvancedEndVillainTurnResponse, TriggerType.MoveCard));
				}

				//destroyed when moved out of play area y removing this only (i.e. not flipping)
				AddDefeatedIfMovedOutOfGameTriggers();
			}
			else
			{
				//[HACK] Cards under this card use the default in-play rules again.
				Card.UnderLocation.OverrideIsInPlay = null;

                // At the start of the villain turn, deal the hero target with the highest HP 1 energy damage for each card in his trash.
                this.SideTriggers.Add(AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, FlippedStartVillainTurnResponse, TriggerType.DealDamage));

				// Whenever a villain target enters play, destroy it.
				base.AddSideTriggers(AddTargetEntersPlayTrigger((Card c) => c.IsVillain, FlippedPlayVillainTargetResponse, new[] { TriggerType.DestroyCard }, TriggerTiming.After));

				if (base.GameController.Game.IsAdvanced)
				{
					// At the end of the villain turn, play the top card of the villain deck.
					this.SideTriggers.Add(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTheTopCardOfTheVillainDeckResponse, TriggerType.MoveCard));
				}

                //destroyed when DESTROYED WOO
                AddDefeatedIfDestroyedTriggers(false);
			}
		}

		/// <summary>
		/// Unlike the plain version there is no IsFlipped check here; on the flipped side
		/// CanBeDestroyed is true.
		/// </summary>
		public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
			IEnumerator flipCoroutine = FlipCard(this, destroyCard.ActionSource);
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

		public override bool AskIfCardIsIndestructible(Card card)
		{
			// Every card under him is indestructible. The cards under him are what the front-side
			// damage counts, so they must not be removed by destruction.
			if (card.Location == Card.UnderLocation)
			{
				return true;
			}

			return false;
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			//Call the base implementation of flipping a card.
			IEnumerator baseCoroutine = base.AfterFlipCardImmediateResponse();
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(baseCoroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(baseCoroutine);
				yield return null;
			}

			//Restore Baron Blade to 40 HP.
			IEnumerator restoreHP = ChangeMaximumHP(Card, 40, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(restoreHP);
			}
			else
			{
				GameController.ExhaustCoroutine(restoreHP);
				yield return null;
			}

            //get a list of the cards on the block (that will be destroyed, if this is the case)
            IEnumerable<Card> cardsOnBlock = GameController.FindCardsWhere(c => c.IsInPlay && c.IsHero && (c.IsOngoing || IsEquipment(c)));

            // Capped at the number of hero Ongoing and Equipment cards in play. With 5 cards under
            // him and 2 such cards, only 2 are destroyed.
            int destroyEquipmentAndOngoingCardsAmount = Math.Min(Card.UnderLocation.Cards.Count(), cardsOnBlock.Count());
            
            //Destroy Ongoing and/or Equipment cards on the block equal to the number of cards under Baron Blade.
            if(destroyEquipmentAndOngoingCardsAmount > 0)
            {
				IEnumerator message = GameController.SendMessageAction($"Baron Blade will destroy {destroyEquipmentAndOngoingCardsAmount} Hero Ongoing and/or Equipment cards.", Priority.High, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(message);
					yield return null;
				}
				Log.Debug(LogName.Engine, $"Baron Blade will destroy {destroyEquipmentAndOngoingCardsAmount} Hero Ongoing and/or Equipment cards.");

				IEnumerator destroy = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), destroyEquipmentAndOngoingCardsAmount);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(destroy);
				}
				else
				{
					GameController.ExhaustCoroutine(destroy);
					yield return null;
				}
			}
            else
            {
				// This branch is also reached when cards are under him but no hero Ongoing or
				// Equipment is in play, since the amount is then 0.
				IEnumerator message = GameController.SendMessageAction($"There are no cards under Baron Blade, so no Hero Ongoing and/or Equipment cards are destroyed.", Priority.Low, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(message);
					yield return null;
				}
				Log.Debug(LogName.Engine, $"There are no cards under Baron Blade, so no Hero Ongoing and/or Equipment cards are destroyed.");
			}

            // These coroutines are only built here; nothing moves until they run below, in order:
            // under-cards, then trash, then shuffle.
            IEnumerator moveUnder = BulkMoveCards(Card.UnderLocation.Cards, TurnTaker.Deck);
            IEnumerator moveTrash = BulkMoveCards(TurnTaker.Trash.Cards, TurnTaker.Deck);

			//... then shuffle the villain deck. Particularly important for advanced mode.
			IEnumerator shuffle = ShuffleDeck(DecisionMaker, TurnTaker);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(moveUnder);
				yield return GameController.StartCoroutine(moveTrash);
				yield return GameController.StartCoroutine(shuffle);
			}
			else
			{
				GameController.ExhaustCoroutine(moveUnder);
				GameController.ExhaustCoroutine(moveTrash);
				GameController.ExhaustCoroutine(shuffle);
				yield return null;
			}
		}

		private IEnumerator AdvancedEndVillainTurnResponse(PhaseChangeAction phaseChange)
		{
			//[ADVANCED] At the end of the villain turn, move the top H - 2 cards of the villain deck under Baron Blade's character card.
			int amount = GameController.Game.H - 2;

			// The message is skipped when H - 2 is not positive; the loop below then does nothing
			// anyway.
			if (CharacterCard != null && amount > 0)
			{
				string amountString = amount == 1 ? "card" : amount.ToString() + " cards";
				IEnumerator message = GameController.SendMessageAction(CharacterCard.Title + " moves the top " + amountString + " of his deck under his character card.", Priority.Medium, GetCardSource());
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

			for (int i = 0; i < amount; i++)
			{
				Card topCard = TurnTaker.Deck.TopCard;

				// If the deck is empty, the remaining moves are skipped.
				if (topCard != null)
				{
					IEnumerator move = this.MoveCard(topCard, Card.UnderLocation, false, false, false, true, false, null, null, null, false, false, false);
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
		}

		private IEnumerator FlippedPlayVillainTargetResponse(Card c)
        {
			IEnumerator destroy = DestroyCard(c, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(destroy);
			}
			else
			{
				GameController.ExhaustCoroutine(destroy);
				yield return null;
			}
        }

        private IEnumerator FlippedStartVillainTurnResponse(PhaseChangeAction phaseChange)
        {
            // Damage grows with the trash: 6 cards in the trash means 6 energy damage to the
            // highest-HP hero target.
            int damageAmount = TurnTaker.Trash.Cards.Count();
            IEnumerator damage = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero, damageAmount, DamageType.Energy);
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

        private IEnumerator PlayVillainTargetResponse(Card c)
		{
            string output = "Baron Blade puts " + c.Title + " under his character card and plays the top card of the Villain deck.";
            IEnumerator message = GameController.SendMessageAction(output, Priority.High, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(message);
            }
            else
            {
                GameController.ExhaustCoroutine(message);
                yield return null;
            }
            Log.Debug(LogName.Engine, output);
			// The card is moved under him before the top card is played. That card could itself be
			// a villain target, which fires this trigger again.
			IEnumerator move = MoveCard(c, Card.UnderLocation, false, false, false, true, false, null, null, null, true, false, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(move);
			}
			else
			{
				GameController.ExhaustCoroutine(move);
				yield return null;
			}
			// Null is passed because this play does not come from a phase change.
			IEnumerator play = PlayTheTopCardOfTheVillainDeckResponse(null);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(play);
			}
			else
			{
				GameController.ExhaustCoroutine(play);
				yield return null;
			}
		}

		private IEnumerator StartVillainTurnResponse(PhaseChangeAction phaseChange)
		{
			// Baron Blade deals each non-villain target 1 fire damage per card under his character card.
			Func<Card, int?> damageAmount = (target) => (Card.UnderLocation.Cards.Count());

			IEnumerator dealDamage = DealDamage(Card, (Card c) => !c.IsVillain, damageAmount, DamageType.Fire);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(dealDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(dealDamage);
				yield return null;
			}
		}

		protected override EndingResult GetEndingResultType()
		{
			if (Card.IsFlipped)
            {
                return EndingResult.VillainDestroyedVictory;
            }

            return EndingResult.PrematureVictory;
		}
	}
}
