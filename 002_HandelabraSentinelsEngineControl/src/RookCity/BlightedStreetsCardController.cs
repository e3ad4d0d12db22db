/*
 * Raises all damage to hero targets by 1 and gives hero players a way to remove the card. At the
 * end of a hero's turn, if none of that hero's character cards dealt damage that turn, the player
 * may discard two cards to destroy it; once it is destroyed, the top villain card is played. The
 * constructor shows the damage the active hero's characters dealt, but only while a hero is active
 * and this card has game text.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
    public class BlightedStreetsCardController : CardController
    {
        public BlightedStreetsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Both the match and the title list read the active turn taker each time they are
            // evaluated, so the shown text follows the current turn.
            var heroCriteria = new LinqCardCriteria((c) => GameController.ActiveTurnTakerController.CharacterCards.Contains(c), () => GameController.ActiveTurnTakerController.CharacterCards.Select((c) => c.Title).ToCommaList(), false, false);
            SpecialStringMaker.ShowDamageDealt(heroCriteria, null, null, false, null, null, false, true, null, false, () => GameController.ActiveTurnTakerController.CharacterCards).Condition = () => GameController.ActiveTurnTakerController != null && GameController.ActiveTurnTakerController.IsHero && Card.IsInPlayAndHasGameText;
        }

        public override void AddTriggers()
        {
            Func<DealDamageAction, bool> damageCriteria = (dd) => dd.Target.IsHero;
            // Example: 2 damage to any hero target becomes 3.
            this.AddIncreaseDamageTrigger(damageCriteria, 1);

			this.AddEndOfTurnTrigger(tt => tt.IsHero, (PhaseChangeAction action) => this.NoDamageDiscardToDestroyResponse(action), new TriggerType[]
			{
				TriggerType.DiscardCard,
				TriggerType.DestroyCard
			}, null);

			// Passes null because the villain-play response doesn't need the destroying action.
			this.AddAfterDestroyedAction((GameAction a) => PlayTheTopCardOfTheVillainDeckWithMessageResponse(null));
        }

		private IEnumerator NoDamageDiscardToDestroyResponse(PhaseChangeAction action)
		{
			// Reads this turn's damage journal once; the check below matches each entry's source
			// card against this turn taker's character cards.
			IEnumerable<DealDamageJournalEntry> damagesThisturn = this.GameController.Game.Journal.DealDamageEntriesThisTurn();
			// The turn taker comes from the phase being entered, the hero whose turn is ending.
			if (!action.ToPhase.TurnTaker.GetAllCards(true).Any((Card c) => c.IsCharacter && damagesThisturn.Any((DealDamageJournalEntry e) => e.SourceCard != null && c == e.SourceCard))) // None of this turn taker's characters dealt damage this turn
			{
				TurnTaker turnTaker = action.ToPhase.TurnTaker;
				if (turnTaker.IsHero)
				{
					HeroTurnTakerController httc = this.GameController.FindHeroTurnTakerController(turnTaker.ToHero());
					// With fewer than two cards in hand nothing is offered, since two discards are
					// needed.
					if (httc.NumberOfCardsInHand >= 2)
					{
						List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
						// Up to two cards are chosen; the results are stored for the count check
						// below.
						IEnumerator coroutine = this.SelectAndDiscardCards(httc, new int?(2), true, null, storedResults, false, null, null, null, SelectionType.DiscardCard, null);
						if (base.UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						// Destroys this card only when the stored results show two discards; one
						// or none leaves it in play.
						if (this.DidDiscardCards(storedResults, new int?(2)))
						{
							coroutine = this.DestroyThisCardResponse(action);
							if (base.UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(coroutine);
							}
							else
							{
								this.GameController.ExhaustCoroutine(coroutine);
								yield return null;
							}
						}
					}
				}
			}

			yield break;
		}
	}
}
