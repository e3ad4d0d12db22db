/*
 * Moves and plays cards as coroutine-driven game actions. MoveCard checks whether the card is kept
 * in play, works out who is responsible for the move, and builds a MoveCardAction. When the
 * destination is the owner's play area, MoveCard hands off to PlayCard, and PlayCard can call
 * MoveCard to send a duplicate limited card to the trash. The MoveCards overloads and
 * SelectAndReturnCards pick cards by looping or by a player selection, then pass each card to
 * MoveCard. Every nested coroutine is either started through Unity or run to completion and
 * followed by a single null yield, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class GameController
	{
		#region Move Card

		/// <summary>
		/// Moves one card and yields nothing when cardToMove is null. storedResults receives the
		/// constructed MoveCardAction before anything runs, so callers can inspect it afterwards.
		/// </summary>
		public IEnumerator MoveCard(TurnTakerController taker, Card cardToMove, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool playCardIfMovingToPlayArea = true, int? offset = null, bool showMessage = false, IEnumerable<IDecision> decisionSources = null, TurnTaker responsibleTurnTaker = null, List<MoveCardAction> storedResults = null, bool evenIfIndestructible = false, bool flipFaceDown = false, GameAction actionSource = null, bool isDiscard = false, bool evenIfPretendGameOver = false, CardSource cardSource = null)
		{
			if (cardToMove != null)
			{
				// Make sure the card can actually move
				var cardControllerThatMakesThisIndestructible = DoesAnyCardControllerMakeAnotherCardIndestructible(cardToMove);
				// The move is blocked only when a protecting controller exists, the move takes the
				// card out of play, and evenIfIndestructible is false. Moves that stay within
				// play, or that go into play, are not checked.
				if (cardControllerThatMakesThisIndestructible != null && IsLeavingPlay(cardToMove, destination) && !evenIfIndestructible)
				{
					// The wording depends on whether the card protects itself or another card's
					// controller protects it.
					string message = cardControllerThatMakesThisIndestructible.Card == cardToMove ? cardToMove.Title + " is indestructible and cannot be removed from play." : cardControllerThatMakesThisIndestructible.Card.Title + " made " + cardToMove.Title + " indestructible, so it cannot be removed from play.";
					IEnumerator coroutine = SendMessageAction(message, Priority.Medium, new CardSource(cardControllerThatMakesThisIndestructible));
					// With Unity coroutines the nested routine is started and awaited. Otherwise
					// ExhaustCoroutine runs it to the end synchronously, and the null yield keeps
					// one step for each nested routine.
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
					// Stops here, so no MoveCardAction is created for a blocked card.
					yield break;
				}

				IEnumerator moveCardEnumerator = null;

				// The responsible turn taker is filled in only when the caller left it null. The
				// owner of the destination is used when the card stays with the same owner.
				// Otherwise the cardSource's turn taker is used, then the taker's. If none of
				// these applies it stays null.
				if (responsibleTurnTaker == null)
				{
					if (destination.OwnerTurnTaker == cardToMove.Location.OwnerTurnTaker)
					{
						// The card has moved within its owner's Play Area, Hand, Deck, Trash, etc.
						responsibleTurnTaker = destination.OwnerTurnTaker;
					}
					else if (cardSource != null)
					{
						// This reads the turn taker through cardSource.TurnTakerController, which
						// this branch expects to be set.
						responsibleTurnTaker = cardSource.TurnTakerController.TurnTaker;
					}
					else if (taker != null)
					{
						responsibleTurnTaker = taker.TurnTaker;
					}
				}

				// A discard into any trash goes to the card owner's trash. For example, discarding
				// into another player's trash still lands in the owner's trash.
				if (isDiscard && destination.IsTrash)
				{
					destination = cardToMove.Owner.Trash;
				}

				// Create the move card action.
				MoveCardAction action;
				// The action is attributed to cardSource when one is given, and otherwise to the
				// controller itself.
				if (cardSource != null)
				{
					action = new MoveCardAction(cardSource, cardToMove, destination, toBottom, offset, decisionSources, responsibleTurnTaker, flipFaceDown, actionSource, isDiscard, evenIfPretendGameOver);
				}
				else
				{
					action = new MoveCardAction(this, cardToMove, destination, toBottom, offset, decisionSources, responsibleTurnTaker, flipFaceDown, actionSource, isDiscard, evenIfPretendGameOver);
				}

				// check if the card is being moved to the play area: if yes, play it!
				if (storedResults != null)
				{
					// The stored action is added before it is performed, so its result flags are
					// only meaningful after this coroutine finishes.
					storedResults.Add(action);
				}

				// Only the owner's own play area triggers this path. Moves into any other play
				// area go through DoAction below.
				if (destination == cardToMove.Owner.PlayArea)
				{
					if (playCardIfMovingToPlayArea)
					{
						TurnTakerController turnTakerController = this.FindTurnTakerController(cardToMove.Owner);
						// Moving into play becomes a full play. PlayCard gets the same responsible
						// turn taker, put-into-play flag and cardSource, and canBeCancelled is
						// passed as true.
						moveCardEnumerator = PlayCard(turnTakerController, cardToMove, isPutIntoPlay, null, false, null, responsibleTurnTaker, false, null, null, null, false, false, true, cardSource);
					}
					else if (!cardToMove.PlayIndex.HasValue)
					{
						// WARNING: because PlayCard calls MoveCard, this will run twice if called in that method instead.
						Game.AssignPlayCardIndex(cardToMove);
					}
				}

				// DoAction runs only when no play was set up: for every non-play destination, and
				// for moves into play with playCardIfMovingToPlayArea false.
				if (moveCardEnumerator == null)
				{
					moveCardEnumerator = this.DoAction(action);
				}

				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(moveCardEnumerator);
				}
				else
				{
					ExhaustCoroutine(moveCardEnumerator);
					yield return null;
				}

				// The friendly message is sent only when the caller asked for it and the action
				// reports success.
				if (action.IsSuccessful && showMessage)
				{
					string message = action.GetFriendlyMoveString();
					IEnumerator coroutine = SendMessageAction(message, Priority.Medium, cardSource, new Card[] { action.CardToMove });
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Moves each card in turn to the same destination. ToList takes a copy first, because each
		/// move changes the source location while the loop runs.
		/// </summary>
		public IEnumerator MoveCards(TurnTakerController taker, IEnumerable<Card> cardsToMove, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, TurnTaker responsibleTurnTaker = null, bool showIndividualMessages = false, bool isDiscard = false, CardSource cardSource = null)
		{
			foreach (Card card in cardsToMove.ToList())
			{
				// Each card gets its own MoveCard call, so a card that is blocked as
				// indestructible does not stop the rest.
				var moveCard = MoveCard(taker, card, destination, toBottom, isPutIntoPlay, playIfMovingToPlayArea, null, showIndividualMessages, null, responsibleTurnTaker, null, false, false, null, isDiscard, false, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(moveCard);
				}
				else
				{
					ExhaustCoroutine(moveCard);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Shows all of the cards and chooses one. 
		/// </summary>
		/// <param name="locationBasedOnCard">A function that returns a location based on the card selected.</param>
		/// <param name="moveCardDisplay">An enum that determines what message to show when card(s) are moved.</param>
		public IEnumerator MoveCards(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, Func<Card, Location> locationBasedOnCard, bool toBottom = false, SelectionType selectionType = SelectionType.MoveCard, int? numberOfCards = null, bool optional = false, int? requiredDecisions = null, bool allowAutoDecide = true, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<SelectCardDecision> storedResults = null, Func<int> dynamicNumberOfCards = null, bool autoDecide = false, MoveCardDisplay moveCardDisplay = MoveCardDisplay.None, CardSource cardSource = null)
		{
			// Each matching card is offered to the hero, who picks cards, and each picked card is
			// moved to the location that locationBasedOnCard returns for it.
			var cards = FindCardsWhere(cardCriteria);
			if (cards.Count() > 0)
			{
				IEnumerator coroutine;
				// The shortcut message is used only when more than one card matches and every
				// match is both protected and leaving play. With exactly one match, the selection
				// still happens and MoveCard reports the block itself.
				if (cards.Count() > 1 && FindCardsWhere(cardCriteria).All((Card c) => DoesAnyCardControllerMakeAnotherCardIndestructible(c) != null && IsLeavingPlay(c, locationBasedOnCard(c))))
				{
					// The message names the protector of the first card only, even if other
					// matches are protected by different cards.
					CardController cardControllerThatMakesThemIndestructible = DoesAnyCardControllerMakeAnotherCardIndestructible(cards.First());
					coroutine = SendMessageAction(cardControllerThatMakesThemIndestructible.Card.Title + " made all " + cardCriteria.GetDescription(true) + " indestructible, so they cannot be removed from play.", Priority.High, cardSource);
				}
				else
				{
					// The selection decision carries the caller's count, optionality, required
					// decisions, auto-decide permission and dynamic count.
					SelectCardsDecision cardsDecision = new SelectCardsDecision(this, hero, cardCriteria.Criteria, selectionType, numberOfCards, optional, requiredDecisions, true, allowAutoDecide, false, dynamicNumberOfCards, null, null, null, cardSource);
					
					// AutoDecide is applied before the selection runs.
					if (autoDecide)
					{
						cardsDecision.AutoDecide();
					}

					// Only ShowEachCard turns on per-card messages. OnlyIfNoMatches matters only
					// in the empty branch below.
					bool showMessage = (moveCardDisplay == MoveCardDisplay.ShowEachCard);
					// The destination is computed for each chosen card. The responsible turn taker
					// is left null, so MoveCard works it out.
					coroutine = SelectCardsAndDoAction(cardsDecision, d => this.MoveCard(hero, d.SelectedCard, locationBasedOnCard(d.SelectedCard), toBottom, isPutIntoPlay, playIfMovingToPlayArea, null, showMessage, null, null, null, false, false, null, false, false, cardSource), storedResults, cardSource: cardSource);
				}

				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(coroutine);
				}
				else
				{
					ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			else
			{
				// Show a "nothing to move" message.
				if (cardCriteria.GetDescription(true) != null && moveCardDisplay == MoveCardDisplay.OnlyIfNoMatches)
				{
					// The empty-result message is sent only when the criteria has a description
					// and the display mode is OnlyIfNoMatches. Otherwise nothing is shown.
					var coroutine = SendMessageAction("There are no " + cardCriteria.GetDescription(true) + " to move.", Priority.High, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}

				yield break;
			}
		}

		/// <summary>
		/// Moves cards from the top of one location to another, one at a time. With a count, it
		/// moves up to that many cards; without a count, it moves every card.
		/// </summary>
		public IEnumerator MoveCards(TurnTakerController taker, Location fromLocation, Location toLocation, int? numberOfCards = null, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, TurnTaker responsibleTurnTaker = null, bool showIndividualMessages = false, bool isDiscard = false, List<MoveCardAction> storedResults = null, CardSource cardSource = null)
		{
			if (numberOfCards != null)
			{
				// TopCard is read again on each pass, so each iteration takes whatever is on top
				// after the previous move. For example, a count of 3 from a location holding 2
				// cards moves 2 and then stops. A count of 0 or less moves nothing.
				for (int i = 0; i < numberOfCards; i++)
				{
					// Go through as many cards as requested, or until you can't move any more.
					if (!fromLocation.HasCards)
					{
						// No cards left to move.
						yield break;
					}

					// storedResults is passed through, so it collects one MoveCardAction per card
					// attempted.
					var moveCard = MoveCard(taker, fromLocation.TopCard, toLocation, toBottom, isPutIntoPlay, playIfMovingToPlayArea, null, showIndividualMessages, null, responsibleTurnTaker, storedResults, false, false, null, isDiscard, false, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(moveCard);
					}
					else
					{
						ExhaustCoroutine(moveCard);
						yield return null;
					}
				}
			}
			else
			{
				// When no count is given, the whole location is moved.
				foreach (Card card in fromLocation.Cards.ToList())
				{
					// The loop walks a copy of the cards, because each move removes a card from
					// fromLocation.
					var moveCard = MoveCard(taker, card, toLocation, toBottom, isPutIntoPlay, playIfMovingToPlayArea, null, showIndividualMessages, null, responsibleTurnTaker, storedResults, false, false, null, isDiscard, false, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(moveCard);
					}
					else
					{
						ExhaustCoroutine(moveCard);
						yield return null;
					}
				}
			}
		}
		#endregion Move Card

		/// <summary>
		/// Lets the hero pick cards in play and return them to their owner's hand or deck, as
		/// chosen by the flags.
		/// </summary>
		public IEnumerator SelectAndReturnCards(HeroTurnTakerController hero, int? numberOfCards, LinqCardCriteria cardCriteria, bool toHand, bool toDeck, bool optional, int? requiredDecisions, List<MoveCardAction> storedResults, Func<int> dynamicNumberOfCards = null, CardSource cardSource = null)
		{
			if (!toHand && !toDeck)
			{
				// Execution goes on after the warning. With neither flag set, the per-card
				// delegate has no destination and returns null instead of moving the card.
				Log.Warning("No location was specified when calling SelectAndReturnCards.");
			}
			// Only cards in play can be chosen, on top of the caller's criteria.
			LinqCardCriteria increasedCriteria = new LinqCardCriteria(cardCriteria, (Card c) => c.IsInPlay);

			if (toHand)
			{
				// Returning to hand also requires a hero owner, because the destination is taken
				// from a HeroTurnTaker.
				increasedCriteria = new LinqCardCriteria(increasedCriteria, (Card c) => c.Owner != null && c.Owner.IsHero);
			}

			List<Card> viableCards = FindCardsWhere(increasedCriteria).ToList();
			if (viableCards.Count() > 0)
			{
				bool optionalAsInt = false;
				// optionalAsInt is passed as the allowAutoDecide argument. It is true only for a
				// required return when the viable count is at most numberOfCards. For example, 2
				// viable cards with numberOfCards 3 gives true. When numberOfCards is null the
				// comparison is false.
				if (!optional && viableCards.Count() <= numberOfCards)
				{
					optionalAsInt = true;
				}

				SelectionType selectionType = SelectionType.MoveCard;
				if (toHand)
				{
					selectionType = SelectionType.ReturnToHand;
				}
				else if (toDeck)
				{
					selectionType = SelectionType.ReturnToDeck;
				}

				// Works out each selected card's destination from the owner found for this
				// decision. If both flags are set, the deck assignment runs last and wins.
				Func<SelectCardDecision, IEnumerator> selectCardsAndDoSomething = delegate (SelectCardDecision d)
				{
					HeroTurnTaker cardOwner = FindCardOwnerForDecision(hero, d.SelectedCard, cardSource);
					Location destination = null;
					if (toHand)
					{
						destination = cardOwner.Hand;
					}
					if (toDeck)
					{
						destination = cardOwner.Deck;
					}
					if (destination != null)
					{
						// The explicit responsible turn taker is null, so MoveCard derives it from
						// the locations, the cardSource or the hero.
						return this.MoveCard(hero, d.SelectedCard, destination, false, false, true, null, false, null, null, storedResults, false, false, null, false, false, cardSource);
					}
					return null;
				};

				SelectCardsDecision cardsDecision = new SelectCardsDecision(this, hero, increasedCriteria.Criteria, selectionType, numberOfCards, optional, requiredDecisions, true, optionalAsInt, false, dynamicNumberOfCards, null, null, null, cardSource);

				var coroutine = SelectCardsAndDoAction(cardsDecision, selectCardsAndDoSomething, cardSource: cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(coroutine);
				}
				else
				{
					ExhaustCoroutine(coroutine);
					yield return null;
				}

				// Show message of what was returned if only one card was returned as required based on forced selection.
				if ((viableCards.Count() == 1) && (requiredDecisions == null || requiredDecisions > 0))
				{
					// The forced-return message is sent only when exactly one card was viable and
					// decisions were required, either because requiredDecisions is null or because
					// it is positive. It reads cardSource.Card, so this path relies on cardSource
					// being non-null.
					Card card = viableCards.First();
					string locationString = null;
					if (toHand)
					{
						locationString = " to their hand";
					}
					if (toDeck)
					{
						locationString = " to their deck";
					}

					coroutine = SendMessageAction(cardSource.Card.Title + " forced " + FindCardController(card).HeroTurnTaker.Name + " to return " + card.Title + locationString + ".", Priority.Medium, cardSource, new Card[] { card }, true);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			else
			{
				// No cards to return.
				string cardCriteriaText = cardCriteria.GetDescription(true);
				// The empty-result text differs from the selection path: it says "to hand" for the
				// hand case and names the associated deck for the deck case.
				string toLocation = null;
				if (toHand)
				{
					toLocation = " to hand";
				}
				if (toDeck)
				{
					toLocation = " to their associated deck";
				}

				var coroutine = SendMessageAction("There are no " + cardCriteriaText + " in play to return" + toLocation + ".", Priority.High, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(coroutine);
				}
				else
				{
					ExhaustCoroutine(coroutine);
					yield return null;
				}
			}

		}

		/// <summary>
		/// Given a card's controlling hero turn taker, determine if the card should be returned to its owner hero turn taker. If a card is returned by a card's effect that asks the decision maker to return a card to their hand, this method determines if the card should be returned to the decision maker or the card's owner.
		/// </summary>
		/// <param name="decisionMaker">The controlling hero turn taker.</param>
		/// <param name="card">The card to return to its owner.</param>
		/// <param name="cardSource">The source of the card being returned.</param>
		private HeroTurnTaker FindCardOwnerForDecision(HeroTurnTakerController decisionMaker, Card card, CardSource cardSource)
		{
			// Starts from the card's owner when that owner is a hero, and otherwise from null. If
			// any controller in the cardSource chain sets UseDecisionMakerAsCardOwner, the
			// decision maker replaces it, whatever the owner is. cardSource must be non-null here.
			HeroTurnTaker cardOwner = null;

			if (card.Owner.IsHero)
			{
				cardOwner = card.Owner.ToHero();
			}

			if (cardSource.CardSourceChain.Any(cs => cs.CardController.UseDecisionMakerAsCardOwner))
			{
				cardOwner = decisionMaker.HeroTurnTaker;
			}
			return cardOwner;
		}

		public IEnumerator NotifyDidApplyActionChanges(GameAction action)
		{
			// With no subscribers the invoker is null and nothing runs.
			if (this.OnDidApplyActionChangesInvoker != null)
			{
				// Listeners are called one at a time in subscription order from a snapshot of the
				// invocation list. Each listener's coroutine finishes before the next one starts.
				Delegate[] invocationList = this.OnDidApplyActionChangesInvoker.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					GameControllerActionEvent onDidApplyActionChanges = (GameControllerActionEvent)invocationList[i];
					Log.Debug(LogName.Sys, "GameController: Calling a listener for NotifyDidApplyActionChanges");
					var coroutine = onDidApplyActionChanges(action);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		public IEnumerator NotifyDidPerformAction(GameAction action)
		{
			if (this.OnDidPerformActionInvoker != null)
			{
				// This uses the same listener pattern as the other Notify methods. After the
				// listeners, the promo and achievement checks follow.
				Delegate[] invocationList = this.OnDidPerformActionInvoker.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					GameControllerActionEvent onDidPerformAction = (GameControllerActionEvent)invocationList[i];
					Log.Debug(LogName.Sys, "GameController: Calling a listener for NotifyDidPerformAction");
					var coroutine = onDidPerformAction(action);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}

			// Achievement and promo unlock actions skip both checks, so performing them does not
			// start the checks again.
			if (!(action is IncrementAchievementAction || action is UnlockAchievementAction || action is UnlockPromoCardAction))
			{
				// Check to see if this action unlocks any promo cards for the player.
				var coroutine = CheckForPromoCardUnlock(action);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(coroutine);
				}
				else
				{
					ExhaustCoroutine(coroutine);
					yield return null;
				}

				// A game-over action is still checked for promo unlocks but not for achievements.
				if (!(action is GameOverAction))
				{
					coroutine = CheckForAchievements(action);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		public IEnumerator NotifyWillApplyActionChanges(GameAction action)
		{
			if (this.OnWillApplyActionChangesInvoker != null)
			{
				// Listeners run in snapshot order, and each one completes before the next starts.
				Delegate[] invocationList = this.OnWillApplyActionChangesInvoker.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					GameControllerActionEvent onWillApplyActionChanges = (GameControllerActionEvent)invocationList[i];
					Log.Debug(LogName.Sys, "GameController: Calling a listener for NotifyWillApplyActionChanges");
					var coroutine = onWillApplyActionChanges(action);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		public IEnumerator NotifyWillPerformAction(GameAction action)
		{
			if (this.OnWillPerformActionInvoker != null)
			{
				// This follows the same one-at-a-time listener order as the other Notify methods.
				Delegate[] invocationList = this.OnWillPerformActionInvoker.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					GameControllerActionEvent onWillPerformAction = (GameControllerActionEvent)invocationList[i];
					Log.Debug(LogName.Sys, "GameController: Calling a listener for NotifyWillPerformAction");
					var coroutine = onWillPerformAction(action);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Returns the visible targets that are not about to be destroyed, matching the provided criteria, ordered from highest to lowest hit points.
		/// </summary>
		public IEnumerable<Card> OrderTargetsByHighestHitPoints(Func<Card, bool> additionalCriteria, CardSource cardSource)
		{
			// A card counts as visible when AskAllCardControllersInPlay returns null for the
			// visibility question. This ordering excludes cards for which WillBeDestroyed is true,
			// while the lowest-first method uses IsCardBeingDestroyed instead.
			IEnumerable<Card> cards = FindCardsWhere(delegate (Card card) { return IsTargetable(card) && !WillBeDestroyed(card) && AskAllCardControllersInPlay((c) => c.AskIfCardIsVisibleToCardSource(card, cardSource)) == null; });

			if (additionalCriteria != null)
			{
				// The extra filter is applied after the built-in checks and may be null.
				cards = cards.Where(additionalCriteria);
			}

			// The result is lazy and is evaluated again each time it is enumerated. The sort is
			// stable, so for example hit points of 10, 4 and 7 give 10, 7, 4, and equal values
			// keep the order from FindCardsWhere.
			cards = cards.OrderByDescending(card => card.HitPoints);
			return cards;
		}

		public IEnumerable<Card> OrderTargetsByLowestHitPoints(Func<Card, bool> additionalCriteria, CardSource cardSource)
		{
			// Leaves out cards that IsCardBeingDestroyed reports, rather than those for which
			// WillBeDestroyed is true.
			IEnumerable<Card> cards = FindCardsWhere(delegate (Card card) { return IsTargetable(card) && !IsCardBeingDestroyed(card) && AskAllCardControllersInPlay((c) => c.AskIfCardIsVisibleToCardSource(card, cardSource)) == null; });

			if (additionalCriteria != null)
			{
				cards = cards.Where(additionalCriteria);
			}

			// Orders ascending with a stable sort, so hit points of 10, 4 and 7 give 4, 7, 10.
			cards = cards.OrderBy(card => card.HitPoints);
			return cards;
		}

		// If overridePlayLocation is specified, we ignore the card's actual destination (played or otherwise) and just use that.
		// wasCardPlayed allows another thing to check whether the card was actually played. It's optional because it isn't always needed.
		#region Play Card
		public IEnumerator PlayCard(TurnTakerController turnTakerController, Card cardToPlay, bool isPutIntoPlay = false, List<bool> wasCardPlayed = null, bool optional = false, Location overridePlayLocation = null, TurnTaker responsibleTurnTaker = null, bool evenIfAlreadyInPlay = false, bool? reassignPlayIndex = null, List<PlayCardAction> storedResults = null, GameAction actionSource = null, bool associateCardSource = false, bool fromBottom = false, bool canBeCancelled = true, CardSource cardSource = null)
		{
			// The flag stays false on every path except a successful PlayCardAction, and it is
			// what gets reported through wasCardPlayed.
			bool cardWasPlayed = false;
			if (cardToPlay != null)
			{
				if (responsibleTurnTaker == null)
				{
					// When no responsible turn taker is given, the card's owner is used.
					responsibleTurnTaker = cardToPlay.Owner;
				}

				// Check that the card can be played
				var cardController = FindCardController(cardToPlay);
				// Only CanPlay leads to a play. The other results lead to the limited-card
				// handling, the cannot-play message, or a debug log when the card is already in
				// play.
				var canPlayCardResult = CanPlayCard(cardController, isPutIntoPlay, null, evenIfAlreadyInPlay, canBeCancelled);
				if (canPlayCardResult == CanPlayCardResult.CanPlay)
				{
					bool playIt = true;
					// An optional play asks a yes/no question. For a non-hero card the decision
					// maker is left null.
					if (optional)
					{
						playIt = false;
						HeroTurnTakerController heroTurnTakerController = null;
						if (cardToPlay.IsHero)
						{
							heroTurnTakerController = cardController.HeroTurnTakerController;
						}

						YesNoCardDecision playCardChoice = new YesNoCardDecision(this, heroTurnTakerController, SelectionType.PlayCard, cardToPlay, cardSource: cardSource);
						var coroutine = MakeDecisionAction(playCardChoice);
						if (UseUnityCoroutines)
						{
							yield return StartCoroutine(coroutine);
						}
						else
						{
							ExhaustCoroutine(coroutine);
							yield return null;
						}
						// An incomplete decision counts as a no.
						if (playCardChoice.Completed && DidAnswerYes(playCardChoice))
						{
							playIt = true;
						}
					}
					if (playIt)
					{
						PlayCardAction playCardAction;
						// As in MoveCard, the action is attributed to cardSource when one exists.
						// associateCardSource is passed only in that case.
						if (cardSource != null)
						{
							playCardAction = new PlayCardAction(cardSource, turnTakerController, cardToPlay, isPutIntoPlay, responsibleTurnTaker, overridePlayLocation, reassignPlayIndex, associateCardSource: associateCardSource, actionSource: actionSource, fromBottom: fromBottom, canBeCancelled: canBeCancelled);
						}
						else
						{
							playCardAction = new PlayCardAction(this, turnTakerController, cardToPlay, isPutIntoPlay, responsibleTurnTaker, overridePlayLocation, reassignPlayIndex, actionSource: actionSource, fromBottom: fromBottom, canBeCancelled: canBeCancelled);
						}

						if (storedResults != null)
						{
							// The action is stored before it is performed, so its result is known
							// only after this coroutine finishes.
							storedResults.Add(playCardAction);
						}
						IEnumerator playCardEnumerator = DoAction(playCardAction);
						if (UseUnityCoroutines)
						{
							yield return StartCoroutine(playCardEnumerator);
						}
						else
						{
							ExhaustCoroutine(playCardEnumerator);
							yield return null;
						}

						if (playCardAction.IsSuccessful)
						{
							cardWasPlayed = true;
						}

						if (turnTakerController != null)
						{
							// The phase counter is updated whether or not the play succeeded, as
							// long as a turn taker controller was given.
							IncreasePhaseActionUsedCountIfApplicable(cardSource, Phase.PlayCard, turnTakerController.TurnTaker, isPutIntoPlay);
						}
					}
				}
				else if (this.IsLimitedAndInPlay(cardToPlay))
				{
					// For a limited card already in play, the card is flipped back face-down only
					// when it is indestructible and this play came from a face-up flip. Every
					// other case falls through to the trash branch.
					if (IsCardIndestructible(cardToPlay) && actionSource != null && actionSource is FlipCardAction)
					{
						FlipCardAction flipCardAction = (FlipCardAction)actionSource;
						if (!flipCardAction.ToFaceDown)
						{
							// If the card is indestructible, flip it face-down.
							string message = string.Format("{0} tried to play {1}, but it is a limited card that is already in play. Because it is currently indestructible, it flips back face-down.", cardToPlay.Owner.Name, cardToPlay.Title);
							// A particular promo source gets a different message text; the flip
							// behaves the same.
							if (flipCardAction.CardSource != null && flipCardAction.CardSource.Card.Owner.Identifier == "Guise" && flipCardAction.CardSource.Card.Definition.PromoIdentifier == "SantaGuiseCharacter")
							{
								message = string.Format("Hmm... I want to give {0} the gift of {1}, but it's limited and already in play. But it's also indestructible. What to do!? \nI'm going to have to ask Robin about this one...\n...\n....\n.....\nHe said to flip it back face-down and pretend you haven't seen it yet. Merry Giftmas!", cardToPlay.Owner.Name, cardToPlay.Title);
							}

							var sendMessageCoroutine = SendMessageAction(message, Priority.High, cardSource);
							if (UseUnityCoroutines)
							{
								yield return StartCoroutine(sendMessageCoroutine);
							}
							else
							{
								ExhaustCoroutine(sendMessageCoroutine);
								yield return null;
							}

							// Flips the card face-down again, passing on the same action source.
							IEnumerator flipCoroutine = FlipCard(FindCardController(cardToPlay), false, false, actionSource, cardSource: cardSource);
							if (UseUnityCoroutines)
							{
								yield return StartCoroutine(flipCoroutine);
							}
							else
							{
								ExhaustCoroutine(flipCoroutine);
								yield return null;
							}
						}
					}
					else
					{
						// Otherwise, move the card to the trash.
						IEnumerator message = SendMessageAction(string.Format("{0} tried to play {1}, but it is a limited card that is already in play. Moving it to {0}'s trash.", cardToPlay.Owner.Name, cardToPlay.Title), Priority.Medium, cardSource);
						if (UseUnityCoroutines)
						{
							yield return StartCoroutine(message);
						}
						else
						{
							ExhaustCoroutine(message);
							yield return null;
						}

						// evenIfIndestructible is true, so the card goes to the trash even if
						// something protects it.
						var moveCard = MoveCard(turnTakerController, cardToPlay, cardToPlay.Owner.Trash, false, false, true, null, false, null, responsibleTurnTaker, null, true, false, null, false, false, cardSource);
						if (UseUnityCoroutines)
						{
							yield return StartCoroutine(moveCard);
						}
						else
						{
							ExhaustCoroutine(moveCard);
							yield return null;
						}
					}
				}
				else if (canPlayCardResult != CanPlayCardResult.CannotBecauseAlreadyInPlay)
				{
					// The card cannot be played for some reason
					string message = cardToPlay.Title + " cannot be played.";
					// For a card in the battle zone the message names the owner instead of the
					// card.
					if (cardToPlay.Location.Name == LocationName.BattleZone)
					{
						message = cardToPlay.Owner.Name + " cannot play cards.";
					}

					// A card that prevents the play replaces the generic text with one that names
					// it.
					var cardThatPreventsCardFromBeingPlayed = DoesAnyCardPreventCardFromBeingPlayed(cardToPlay);
					if (cardThatPreventsCardFromBeingPlayed != null)
					{
						message = cardThatPreventsCardFromBeingPlayed.Title + " prevented " + cardToPlay.Title + " from being played.";
						if (cardToPlay.Location.Name == LocationName.BattleZone)
						{
							message = cardThatPreventsCardFromBeingPlayed.Title + " prevented " + cardToPlay.Owner.Name + " from playing cards.";
						}
					}

					IEnumerator coroutine = SendMessageAction(message, Priority.Medium, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
				else
				{
					// An already-in-play card is only logged, with no player message.
					Log.Debug(cardToPlay.Title + " cannot be played because it is already in play.");
				}
			}
			else
			{
				// A null card is logged, and the flag below still records false.
				Log.Error("PlayCard called with null card.");
			}

			if (wasCardPlayed != null)
			{
				// Exactly one result is appended per call, including for a null card.
				wasCardPlayed.Add(cardWasPlayed);
			}
		}
		#endregion Play Card
	}
}
