/*
 * Helpers on the card controller that run multi-step card effects as coroutines. These include
 * dealing several damage instances to one chosen target, revealing cards from a deck so a player
 * can route them to destinations, adding an irreducible-damage status effect, asking for a
 * location or damage type, and adding power uses. Each coroutine step is built first and then
 * either started through GameController when UseUnityCoroutines is set, or exhausted at once
 * followed by yield return null, so callers see the same order of actions either way. Revealed
 * cards sit in the owner's Revealed location until moved, and the three-card and
 * ordered-destination helpers end by returning leftovers to the deck. The damage-type helper keeps
 * its chosen type and target in two fields between calls.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class CardController
	{
		/// <summary>
		/// Selects a target for multiple instances of damage, and makes each instance of damage into individual damage actions against that target.
		/// That means that each damage action can have timing considerations for different triggers, costs, etc.
		/// </summary>
		protected IEnumerator SelectTargetAndDealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Card, bool> targetCriteria = null, List<DealDamageAction> storedResultsAction = null)
		{
			// The first entry supplies the source, amount and type for the targeted hit. An empty
			// list ends the coroutine without any action.
			DealDamageAction first = damageInfo.FirstOrDefault();
			if (first == null)
			{
				yield break;
			}

			// followUp holds entries 1 to n in their original order; with three entries it holds
			// the last two. It stays null for a single entry, which turns off both the untargeted
			// fallback and the follow-up loop below.
			List<DealDamageAction> followUp = null;
			if (damageInfo.Count() > 1)
			{
				followUp = new List<DealDamageAction>();
				for (int i = 1; i < damageInfo.Count(); i++)
				{
					followUp.Add(damageInfo.ElementAt(i));
				}
			}

			// Records the source card's flip state before any damage, so follow-ups can stop if
			// the card flips midway. It stays false for non-card sources, but the later check also
			// requires a card source.
			bool? flipped = false;
			if(first.DamageSource != null && first.DamageSource.IsCard)
			{
				flipped = first.DamageSource.Card.IsFlipped;
			}

			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
			IEnumerator coroutine = null;
			// A card source goes through this controller's SelectTargetAndDealDamage, and a
			// turn-taker source goes through GameController for exactly one target. Both receive
			// followUp and the shared storedResults list. If the source is neither, no selection
			// is made and target stays null.
			if (first.DamageSource.IsCard)
			{
				coroutine = SelectTargetAndDealDamage(first.DamageSource.Card, first.Amount, first.DamageType, false, false, null, storedResults, storedResultsAction, false, false, followUp, null, false, null, null);
			}
			else if (first.DamageSource.IsTurnTaker)
			{
				coroutine = GameController.SelectTargetsAndDealDamage(DecisionMaker, first.DamageSource, first.Amount, first.DamageType, 1, false, null, first.IsIrreducible, false, false, null, storedResults, storedResultsAction, followUp);
			}
			if (coroutine != null)
			{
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
			// Only completed decisions count, and the first selected card becomes the target for
			// every follow-up.
			Card target = storedResults.Where(d => d.Completed).Select(d => d.SelectedCard).FirstOrDefault();
			// If the chosen target has left play or lost its game text, another in-play card with
			// the same SharedIdentifier stands in for it, so the follow-ups still land.
			if(target != null && !target.IsInPlayAndHasGameText && target.SharedIdentifier != null)
			{
				Card newTarget = FindCardsWhere(c => c.SharedIdentifier == target.SharedIdentifier && c.IsInPlayAndHasGameText).FirstOrDefault();
				if(newTarget != null)
				{
					target = newTarget;
				}
			}
			//If no selection could be made for some reason, deal the rest of damage as untargeted.
			if(target == null && followUp != null && GameController.CanDealDamage(first.DamageSource, true) == null)
			{
				// The first follow-up becomes a new targeted damage and the rest ride along as its
				// followUp. It is removed from the list first so it is not dealt twice. Target
				// stays null afterwards, so the loop below is skipped.
				DealDamageAction followUpFirst = followUp.FirstOrDefault();
				followUp.Remove(followUpFirst);
				coroutine = SelectTargetAndDealDamage(followUpFirst.DamageSource.Card, followUpFirst.Amount, followUpFirst.DamageType, followUpFirst.WasOptional, followUpFirst.IsIrreducible, null, storedResults, storedResultsAction, false, false, followUp, null, false, null, null);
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
			// Each follow-up is a separate damage action against the same target, in list order,
			// so triggers can respond between hits. The loop runs only while the target is in play
			// with game text.
			if(target != null && target.IsInPlayAndHasGameText && followUp != null)
			{
				foreach(DealDamageAction followUpInfo in followUp)
				{
					//Don't use this extra damage if the source was an object with a store flip value that has now been flipped.
					if(first.DamageSource.IsCard && flipped != null && flipped != first.DamageSource.Card.IsFlipped)
					{
						break;
					}
					if (followUpInfo.DamageSource.IsCard)
					{
						// Card sources use this controller's DealDamage, and turn-taker sources go
						// through GameController with the entry's IsIrreducible flag and this card
						// as the card source. Both pass storedResultsAction so the caller sees
						// every action.
						coroutine = DealDamage(followUpInfo.DamageSource.Card, target, followUpInfo.Amount, followUpInfo.DamageType, false, false, false, null, 	storedResultsAction);
					}
					else if (followUpInfo.DamageSource.IsTurnTaker)
					{
						coroutine = GameController.DealDamage(followUpInfo.DamageSource, target, followUpInfo.Amount, followUpInfo.DamageType, followUpInfo.IsIrreducible, false, storedResultsAction, null, null, null, GetCardSource());
					}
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

		/// <summary>
		/// Reveals up to three cards from deckOwner's deck. The hero picks one for
		/// firstCardDestination, and the remaining cards go to secondAndThirdDestination or back to
		/// the deck. Two or three revealed cards use the selection path, one card gets a message
		/// and a placement choice, and zero skips straight to cleanup.
		/// </summary>
		protected IEnumerator RevealThreeCardsFromTopOfDeck_DetermineTheirLocation(HeroTurnTakerController hero, TurnTakerController deckOwner, Location firstCardDestination, Location secondAndThirdDestination, bool firstOnBottom, bool secondAndThirdToBottom, TurnTaker responsibleTurnTaker = null)
		{
			List<Card> revealedCards = new List<Card>();
			TurnTaker tt = deckOwner.TurnTaker;
			var revealE = RevealCards(tt.Deck, 3, revealedCards, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(revealE);
			}
			else
			{
				GameController.ExhaustCoroutine(revealE);
				yield return null;
			}
			if(revealedCards.Count() > 1)
			{
				if(revealedCards.Count() == 2)
				{
					var enoughCardsE = SendMessage("There are only 2 cards to reveal.");
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(enoughCardsE);
					}
					else
					{
						GameController.ExhaustCoroutine(enoughCardsE);
						yield return null;
					}
				}

				bool isDiscard = false;
				List<SelectCardDecision> selectCardDecision = new List<SelectCardDecision>();
				// The selection type labels the prompt. A trash destination is checked first and
				// also marks the move as a discard, a hand comes next, and otherwise the prompt is
				// top or bottom of the deck depending on firstOnBottom.
				SelectionType selectionType = SelectionType.MoveCardOnDeck;
				if (firstCardDestination.IsTrash)
				{
					selectionType = SelectionType.DiscardCard;
					isDiscard = true;
				}
				else if (firstCardDestination.IsHand)
				{
					selectionType = SelectionType.MoveCardToHand;
				}
				else if(firstOnBottom)
                {
					selectionType = SelectionType.MoveCardOnBottomOfDeck;
                }
				var coroutine = SelectCard(hero, selectionType, revealedCards, selectCardDecision);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // If no card was selected, nothing moves here and the cleanup at the end returns
                // every revealed card to the deck.
                Card selectedCard = GetSelectedCard(selectCardDecision);
				if(selectedCard != null)
				{
					var moveCardE = MoveCard(selectedCard, firstCardDestination, firstOnBottom, decisionSources: selectCardDecision.Cast<IDecision>(), nullCardSource: true, responsibleTurnTaker: responsibleTurnTaker, isDiscard: isDiscard);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(moveCardE);
					}
					else
					{
						GameController.ExhaustCoroutine(moveCardE);
						yield return null;
					}
					// After this, revealedCards holds only the cards still to place: two if three
					// were revealed, one if two were.
					revealedCards.Remove(selectedCard);

					// Deck destinations with two cards left need an order, so the player picks
					// which one is moved by movePickedCardE.
					if(revealedCards.Count() > 1 && secondAndThirdDestination.IsDeck)
					{
						List<SelectCardDecision> veryTopBottom = new List<SelectCardDecision>();
						selectionType = SelectionType.MoveCardOnDeck;
						if (secondAndThirdToBottom)
						{
							selectionType = SelectionType.MoveCardOnBottomOfDeck;
						}
						var bottomE = SelectCard(hero, selectionType, revealedCards, veryTopBottom);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(bottomE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(bottomE);
                            yield return null;
                        }
                        var movePickedCardE = MoveCard(veryTopBottom.FirstOrDefault().SelectedCard, secondAndThirdDestination, secondAndThirdToBottom, decisionSources: veryTopBottom.Cast<IDecision>(), nullCardSource: true, responsibleTurnTaker: responsibleTurnTaker);
						revealedCards.Remove(veryTopBottom.FirstOrDefault().SelectedCard);
						// moveOtherCardE runs before movePickedCardE. The player's pick is placed second, so
						// it ends up outermost: on top when putting on top, or at the very bottom
						// when putting on the bottom.
						var moveOtherCardE = MoveCard(revealedCards.FirstOrDefault(), secondAndThirdDestination, secondAndThirdToBottom, decisionSources: veryTopBottom.Cast<IDecision>(), nullCardSource: true, responsibleTurnTaker: responsibleTurnTaker);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveOtherCardE);
                            yield return GameController.StartCoroutine(movePickedCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveOtherCardE);
                            GameController.ExhaustCoroutine(movePickedCardE);
                            yield return null;
                        }
                    }
					else if(revealedCards.Count() > 0 && !secondAndThirdDestination.IsDeck)
					{
						var moveCardsE = MoveCards(revealedCards, secondAndThirdDestination, responsibleTurnTaker: responsibleTurnTaker);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveCardsE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveCardsE);
                            yield return null;
                        }
                    }
					else
                    {
						// This branch is reached when one card is left and the second destination
						// is a deck. For example, with two revealed and the first sent to trash,
						// the lone card goes to the owner's deck, on the bottom if
						// secondAndThirdToBottom is set and on top otherwise.
						var moveRemainingCardE = MoveCard(revealedCards.FirstOrDefault(), tt.Deck, secondAndThirdToBottom, decisionSources: selectCardDecision.Cast<IDecision>(), nullCardSource: true, responsibleTurnTaker: responsibleTurnTaker);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveRemainingCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveRemainingCardE);
                            yield return null;
                        }
                    }
				}
			}
			else if (revealedCards.Count() == 1)
			{
				Card oneCard = revealedCards.FirstOrDefault();
				var enoughCardsE = SendMessage(oneCard.Title + " is the only card to reveal.", associatedCards: new Card[] { oneCard });
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(enoughCardsE);
                }
                else
                {
                    GameController.ExhaustCoroutine(enoughCardsE);
                    yield return null;
                }
                // With the deck now empty, top and bottom are the same place, so the lone card
                // moves to firstCardDestination without a choice.
                if (firstCardDestination.IsDeck && !tt.Deck.HasCards)
				{
					var moveCardE = MoveCard(oneCard, firstCardDestination);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveCardE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveCardE);
                        yield return null;
                    }
                }
				else
				{
					//choose where to put the card
					List<MoveCardDestination> destinations = new List<MoveCardDestination>();
					// The choices are the owner's trash when the first destination is a trash,
					// otherwise the top of the deck. The bottom of the deck is added when
					// secondAndThirdToBottom is set. DecisionMaker makes this choice, not the hero
					// argument.
					if (firstCardDestination.IsTrash)
					{
						destinations.Add(new MoveCardDestination(tt.Trash));
					}
					else
					{
						destinations.Add(new MoveCardDestination(tt.Deck));
					}
					if (secondAndThirdToBottom)
					{
						destinations.Add(new MoveCardDestination(tt.Deck, toBottom: true));
					}
					var selectMoveE = SelectLocationAndMoveCard(DecisionMaker, oneCard, destinations);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(selectMoveE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(selectMoveE);
                        yield return null;
                    }
                }
			}
			List<Location> locationToRemove = new List<Location>();
			locationToRemove.Add(tt.Revealed);
			// Returns anything still in the Revealed location to the deck. This runs on every
			// path, including zero cards revealed or no card selected.
			var cleanupE = CleanupCardsAtLocations(locationToRemove, tt.Deck, false, true, false, false, false, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cleanupE);
            }
            else
            {
                GameController.ExhaustCoroutine(cleanupE);
                yield return null;
            }

        }

		/// <summary>
		/// Reveals one card per destination, from the top or the bottom of the deck. For each
		/// destination in order, the player picks which remaining revealed card goes there, and the
		/// last card is placed without asking. With three destinations and three cards, there are
		/// two picks and the third card moves on its own. With only two cards revealed, the second
		/// destination gets the last card and the loop breaks before the third.
		/// </summary>
		protected IEnumerator RevealCardsFromDeckToMoveToOrderedDestinations(HeroTurnTakerController decisionMaker, TurnTaker deckOwner, IEnumerable<MoveCardDestination> orderedDestinations, bool fromBottom = false, bool sendCleanupMessageIfNecessary = false)
		{
			List<Card> revealedCards = new List<Card>();
			var revealE = RevealCards(deckOwner.Deck, orderedDestinations.Count(), revealedCards, fromBottom);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
            foreach (MoveCardDestination destination in orderedDestinations)
			{
				if (revealedCards.Count() > 1)
				{
					List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
					// The choice is limited to cards still in revealedCards, and
					// playIfMovingToPlayArea is false, so a card sent to a play area by a pick is
					// not played.
					var selectMove = SelectCardFromLocationAndMoveIt(HeroTurnTakerController, deckOwner.Revealed, new LinqCardCriteria((Card c) => revealedCards.Contains(c), (string)null, true, false), destination, allowAutoDecide: false, storedResults: storedResults, playIfMovingToPlayArea: false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(selectMove);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(selectMove);
                        yield return null;
                    }
                    var selectedCard = GetSelectedCard(storedResults);
					// If nothing was selected, removing a null card changes nothing, so the same
					// cards are offered for the next destination.
					revealedCards.Remove(selectedCard);
				}
				else if(revealedCards.Count() == 1)
				{
					// The last card is played only when its destination is in play and not under
					// another card. Otherwise it is moved without entering play.
					bool doesNotEnterPlay = destination.Location.IsInPlayAndNotUnderCard ? false : true;
					Card selectedCard = revealedCards.First();
					var moveSelected = MoveCard(selectedCard, destination.Location, toBottom: destination.ToBottom, playCardIfMovingToPlayArea: !doesNotEnterPlay);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveSelected);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveSelected);
                        yield return null;
                    }
                    revealedCards.Remove(selectedCard);
				}
				// Stops once every card is placed, so extra destinations go unused when fewer
				// cards were revealed.
				if(revealedCards.Count() == 0)
				{
					break;
				}
			}
			List<Location> locationToRemove = new List<Location>();
			locationToRemove.Add(deckOwner.Revealed);
			// Leftovers in Revealed go back to the deck, and sendCleanupMessageIfNecessary is
			// passed through to control the cleanup message.
			var cleanup = CleanupCardsAtLocations(locationToRemove, deckOwner.Deck, false, true, false, sendCleanupMessageIfNecessary, false, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(cleanup);
            }
            else
            {
                GameController.ExhaustCoroutine(cleanup);
                yield return null;
            }
            // The loop should have placed every revealed card. Any still listed are logged as an
            // error even though the cleanup above has already moved them.
            if (revealedCards.Count() > 0)
			{
				Log.Error(Card.Title + " still has cards left to work with, but should be empty!");
			}
		}

		/// <summary>
		/// Reveals two cards from the top of the deck. The hero picks one to go back on top, and
		/// the other goes to the bottom. With one card, it returns to the top after a message; with
		/// none, nothing happens.
		/// </summary>
		protected IEnumerator RevealTwoCardsFromTopOfDeck_PutOnTopAndOnBottom(HeroTurnTakerController hero, Location deck)
		{
			List<Card> revealedCards = new List<Card>();
			var revealE = RevealCards(deck, 2, revealedCards, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealE);
            }
            else
            {
                GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
            if (revealedCards.Count() > 1)
			{
				// A null hero still gets the selection. An incapacitated or out-of-game hero
				// instead has both cards cleaned back into the deck.
				if(hero == null || !hero.IsIncapacitatedOrOutOfGame)
				{
					List<SelectCardDecision> selectCardDecisions = new List<SelectCardDecision>();
					var selectCard = SelectCard(hero, SelectionType.MoveCardOnDeck, revealedCards, selectCardDecisions);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(selectCard);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(selectCard);
                        yield return null;
                    }
                    // The player's pick goes on top. moveTopCardE runs before moveBottomCardE, so the other
                    // card is put on the bottom afterwards.
                    Card topCard = selectCardDecisions.FirstOrDefault().SelectedCard;
					// If no card was selected, neither card is moved here.
					if (topCard != null)
					{
						var moveTopCardE = MoveCard(topCard, deck, decisionSources: selectCardDecisions.Cast<IDecision>(), nullCardSource: true);
						revealedCards.Remove(topCard);
						var moveBottomCardE = MoveCard(revealedCards.FirstOrDefault(), deck, true, decisionSources: selectCardDecisions.Cast<IDecision>(), nullCardSource: true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveTopCardE);
                            yield return GameController.StartCoroutine(moveBottomCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveTopCardE);
                            GameController.ExhaustCoroutine(moveBottomCardE);
                            yield return null;
                        }
                    }
                }
				else
				{
					List<Location> locationToRemove = new List<Location>();
					locationToRemove.Add(deck.OwnerTurnTaker.Revealed);
					var cleanup = CleanupCardsAtLocations(locationToRemove, deck, false, true, false, false, false, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(cleanup);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(cleanup);
                        yield return null;
                    }
                }
			}
			else if (revealedCards.Count() == 1)
			{
				Card oneCard = revealedCards.ElementAt(0);
				var enoughCardsE = this.GameController.SendMessageAction(oneCard.Title + " is the only card in " + deck.GetFriendlyName() + ".", Priority.High, GetCardSource(), new Card[] { oneCard });
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(enoughCardsE);
                }
                else
                {
                    GameController.ExhaustCoroutine(enoughCardsE);
                    yield return null;
                }
                // The single card is put back on the top of the same deck.
                var moveCard = MoveCard(revealedCards.First(), deck, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCard);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCard);
                    yield return null;
                }
            }
		}

		/// <summary>
		/// Makes damage to one card irreducible. It lasts until the start or end of turnTaker's
		/// next turn, depending on phase, and always ends when the card leaves play. Any other
		/// phase leaves only the leave-play expiry.
		/// </summary>
		protected IEnumerator AddMakeDamageIrreducibleStatusEffect(Card card, TurnTaker turnTaker, Phase phase)
		{
			MakeDamageIrreducibleStatusEffect makeIrreducible = new MakeDamageIrreducibleStatusEffect();
			makeIrreducible.TargetCriteria.IsSpecificCard = card;
			if (phase == Phase.Start)
			{
				makeIrreducible.UntilStartOfNextTurn(turnTaker);
			}
			else if (phase == Phase.End)
			{
				makeIrreducible.UntilEndOfNextTurn(turnTaker);
			}

			makeIrreducible.UntilCardLeavesPlay(card);

			var applyE = AddStatusEffect(makeIrreducible, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(applyE);
            }
            else
            {
                GameController.ExhaustCoroutine(applyE);
                yield return null;
            }
        }

		//Ask a player to choose a location.
		protected IEnumerator SelectLocation(HeroTurnTakerController hero, IEnumerable<LocationChoice> possibleLocations, SelectionType selectionType, List<SelectLocationDecision> storedResults, bool optional = false)
		{
			// Forwards to GameController with this card as the card source, and results land in
			// storedResults.
			var coroutine = GameController.SelectLocation(hero, possibleLocations, selectionType, storedResults, optional, GetCardSource());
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

		protected IEnumerator SelectDamageTypeForDealDamageAction(DealDamageAction dealDamage)
		{
			// The player is asked only in pretend mode or when the target differs from the last
			// one asked about. For example, a pretend pass against target X asks, stores Fire and
			// remembers X. A real pass against X then skips the question, applies Fire, and clears
			// the stored type.
			if (GameController.PretendMode || dealDamage.Target != SelectDamageTypeForDealDamageAction_SelectedTarget)
			{
				List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
				var coroutine = SelectDamageType(HeroTurnTakerController, storedResults, null, dealDamage);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                if (storedResults.Any(d => d.Completed && d.SelectedDamageType != null))
				{
					// Takes the first stored decision's type when any decision completed with a
					// type. Otherwise the previously stored type is kept.
					SelectDamageTypeForDealDamageAction_SelectedDamageType = storedResults.FirstOrDefault().SelectedDamageType.Value;
				}
				SelectDamageTypeForDealDamageAction_SelectedTarget = dealDamage.Target;
			}
			if (SelectDamageTypeForDealDamageAction_SelectedDamageType != null)
			{
				DamageType returnValue = SelectDamageTypeForDealDamageAction_SelectedDamageType.Value;
				var damageTypeE = ChangeDamageType(dealDamage, returnValue);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(damageTypeE);
                }
                else
                {
                    GameController.ExhaustCoroutine(damageTypeE);
                    yield return null;
                }
            }
            // Outside pretend mode the stored type is cleared after use, so it carries over only
            // from a pretend pass to the next call. The remembered target is not cleared.
            if (!GameController.PretendMode)
			{
				SelectDamageTypeForDealDamageAction_SelectedDamageType = null;
			}
			yield break;
		}

		protected IEnumerator IncreasePowerNumberOfUses(Power power, int amount)
		{
			// Raises the power's number of uses by amount through GameController, with this card
			// as the source.
			var coroutine = GameController.IncreasePowerNumberOfUses(power, amount, GetCardSource());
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

		protected bool IsRealAction()
		{
			// True only when the game is in neither pretend mode nor preview mode.
			return !GameController.PretendMode && !GameController.PreviewMode;
		}

	}

}
