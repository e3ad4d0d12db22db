/*
 * Lets a hero pick cards, or a function, and then carries out a game action on each pick:
 * destroying, discarding, gaining HP, moving or playing cards. Each coroutine builds a
 * SelectCardDecision, SelectCardsDecision or SelectFunctionDecision and hands it to
 * SelectCardAndDoAction, SelectCardsAndDoAction or MakeDecisionAction, passing a lambda that runs
 * the action on each selected card. When nothing can be picked, the coroutine sends a
 * player-facing message instead. Nested coroutines always run the same way: they are yielded
 * through StartCoroutine when UseUnityCoroutines is set, and otherwise drained with
 * ExhaustCoroutine followed by yield return null. The two message builders at the end return null
 * when the action can go ahead, and the play and discard coroutines treat that null as the
 * go-ahead.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class GameController
	{
        /// <summary>
        /// Destroys in-play cards the hero picks from those matching cardCriteria. A null
        /// numberOfCards means every matching card; dynamicNumberOfCards, when given, overrides the
        /// fixed count for mandatory destruction.
        /// </summary>
        public IEnumerator SelectAndDestroyCards(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, int? numberOfCards, bool optional = false, int? requiredDecisions = null, Func<int> dynamicNumberOfCards = null, List<DestroyCardAction> storedResultsAction = null, Func<bool> cancelDecisionsIfTrue = null, CardSource cardSource = null)
        {
            // The in-play test is combined with the caller's criteria, so cardCriteria only has to
            // describe the kind of card, not where it is.
            Func<Card, bool> criteria = (Card c) => c.IsInPlay && cardCriteria.Criteria(c);
            bool autoDecideIfAble = false;
            // With no fixed count, the target becomes every matching in-play card. For example, 4
            // matching cards give cardsToDestroy 4.
            int cardsToDestroy = (numberOfCards.HasValue ? numberOfCards.Value : FindCardsWhere(criteria, true).Count());
            int numberPossible = FindCardsWhere(criteria, true).Count();

            // Only mandatory destruction without an explicit requiredDecisions is clamped and may
            // be auto-decided. Optional or required-decision calls keep the raw count here.
            if (!optional && requiredDecisions == null)
            {
                if (numberOfCards.HasValue || dynamicNumberOfCards != null)
                {
                    // The count is clamped to what exists. If the hero has no real choice, the
                    // decision may auto-decide. For example, required 3 with 2 matching cards
                    // gives cardsToDestroy 2 and autoDecide true; required 2 with 5 matching gives
                    // 2 and leaves the choice to the hero.
                    int required = (dynamicNumberOfCards != null ? dynamicNumberOfCards() : numberOfCards.Value);
                    cardsToDestroy = Math.Min(required, numberPossible);
                    if (numberPossible <= required)
                    {
                        autoDecideIfAble = true;
                    }
                }
            }

            // If matching cards exist but the count resolved to 0, neither branch runs and no
            // message is sent.
            if (cardsToDestroy > 0 && numberPossible > 0)
            {
                // If every candidate is indestructible, no decision is offered at all, only the
                // message below.
                if (FindCardsWhere(criteria, true).Where((Card c) => !IsCardIndestructible(c)).Count() > 0)
                {
                    if (cardSource != null)
                    {
                        Log.Debug(cardSource.Card.Title + " will destroy " + cardsToDestroy + " " + cardCriteria.GetDescription() + ".");
                    }
                    // The decision gets the caller's numberOfCards and dynamicNumberOfCards, not
                    // the clamped cardsToDestroy. cardsToDestroy only gates this branch and feeds
                    // the debug line above.
                    SelectCardsDecision decision = new SelectCardsDecision(this, hero, criteria, SelectionType.DestroyCard, numberOfCards, optional, requiredDecisions, true, autoDecideIfAble, false, dynamicNumberOfCards, cardSource: cardSource);
                    // Each selected card is destroyed through its own controller. Every resulting
                    // DestroyCardAction is added to storedResultsAction, and cancelDecisionsIfTrue
                    // is handed to the selection loop.
                    IEnumerator destroyE = SelectCardsAndDoAction(decision, (SelectCardDecision d) => DestroyCard(FindCardController(d.SelectedCard), storedResultsAction, cardSource: cardSource), cancelDecisionsIfTrue: cancelDecisionsIfTrue);
                    if (UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(destroyE);
                    } else
                    {
                        this.ExhaustCoroutine(destroyE);
                        yield return null;
                    }
                } else
                {
                    IEnumerator e = this.SendMessageAction("All " + cardCriteria.GetDescription() + " in play are indestructible.", Priority.High, cardSource, showCardSource: true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(e);
                    } else
                    {
                        this.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            } 
            else if (numberPossible == 0)
            {
                // Unlike the debug line, this message reads cardSource.Card.Title with no null
                // check, so reaching this branch needs a cardSource that carries a Card.
                IEnumerator e = this.SendMessageAction("There are no " + cardCriteria.GetDescription() + " in play for " + cardSource.Card.Title + " to destroy.", Priority.Low, cardSource, showCardSource: true);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                } else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }

            yield break;
        }
        
		/// <summary>
		/// Discards one card from the hero's own hand, chosen by the hero among the cards that pass
		/// additionalCriteria. Messages are sent for forced, impossible or empty cases.
		/// </summary>
		public IEnumerator SelectAndDiscardCard(HeroTurnTakerController hero, bool optional, Func<Card, bool> additionalCriteria, List<DiscardCardAction> storedResults = null, SelectionType selectionType = SelectionType.DiscardCard, IEnumerable<DealDamageAction> dealDamageInfo = null, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
		{
			// The choices come from the hand only. The decision's Choices are copied into a list
			// so they can be counted and indexed several times below.
			SelectCardDecision decision = new SelectCardDecision(this, hero, selectionType, hero.HeroTurnTaker.Hand.Cards, optional, false, additionalCriteria, null, dealDamageInfo, null, null, false, true, cardSource);
            List<Card> decisionChoices = decision.Choices.ToList();
            // When exactly one card qualifies and the discard is mandatory, a "forced" message is
            // shown before the decision still runs. The long null chain only guards building the
            // text, so a missing title or cardSource skips the message, not the discard.
            if (decisionChoices.Count() == 1 && !decision.IsOptional && cardSource != null && cardSource.Card != null && cardSource.Card.Title != null && hero != null && hero.TurnTaker != null && hero.TurnTaker.Name != null && decisionChoices.FirstOrDefault() != null && decisionChoices.FirstOrDefault().Title != null)
            {
                Card card = decisionChoices.FirstOrDefault();
                IEnumerator e = SendMessageAction(cardSource.Card.Title + " forced " + hero.TurnTaker.Name + " to discard " + card.Title + ".", Priority.Medium, cardSource, new Card[] { card }, true);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                }
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }

			// An empty hand is reported before the "no appropriate cards" case is checked, so the
			// hero gets only one of the two messages.
			if (!hero.HeroTurnTaker.HasCardsInHand)
			{
                IEnumerator e = this.SendMessageAction(hero.Name + " has no cards in their hand to discard.", Priority.High, cardSource, null, true);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                }
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
			}
			else
			{
                // Zero choices on an optional decision does not take this message branch; it still
                // goes to SelectCardAndDoAction.
                if (decisionChoices.Count() == 0 && !decision.IsOptional)
                {
                    IEnumerator e = this.SendMessageAction(hero.Name + " has no appropriate cards in their hand to discard.", Priority.High, cardSource, null, true);
                    if (UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(e);
                    }
                    else
                    {
                        this.ExhaustCoroutine(e);
                        yield return null;
                    }
				}
				else
				{
					// The decision itself is passed to DiscardCard as the list of decisions behind
					// the discard, and each DiscardCardAction is added to storedResults.
					IEnumerator selectAndDiscardE = this.SelectCardAndDoAction(decision, (SelectCardDecision d) => this.DiscardCard(hero, d.SelectedCard, decision.ToEnumerable<IDecision>(), responsibleTurnTaker, storedResults, cardSource), true);
					if (this.UseUnityCoroutines)
					{
						yield return this.StartCoroutine(selectAndDiscardE);
					}
					else
					{
						this.ExhaustCoroutine(selectAndDiscardE);
						yield return null;
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// Discards several cards from the hand. It takes one of three paths: the single-card
		/// method, an automatic whole-hand discard, or a multi-card decision.
		/// </summary>
		public IEnumerator SelectAndDiscardCards(HeroTurnTakerController hero, int? numberOfCards, bool optional, int? requiredDiscards, List<DiscardCardAction> storedResults = null, bool allowAutoDecide = false, Func<int> dynamicNumberOfCards = null, GameAction gameAction = null, Func<string> extraInfo = null, LinqCardCriteria cardCriteria = null, SelectionType selectionType = SelectionType.DiscardCard, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
		{
            IEnumerator selectAndDiscardE = null;

            // isMatchingDiscard records whether the caller supplied a filter. It turns on the "no
            // matching cards" message and turns off the whole-hand shortcut.
            bool isMatchingDiscard = false;
            if (cardCriteria == null)
            {
                cardCriteria = new LinqCardCriteria((Card c) => true);
            }
            else
            {
                isMatchingDiscard = true;
            }
            // The hand-location test is added here, so a caller's cardCriteria can never reach
            // cards outside this hero's hand.
            Func<Card, bool> criteria = (Card card) => card.Location == hero.HeroTurnTaker.Hand && cardCriteria.Criteria(card);
            // Exactly one required discard out of one goes to SelectAndDiscardCard for its forced
            // and empty-hand messages. Its enumerator is only stored here and run at the end.
            if (numberOfCards != null && numberOfCards.Value == 1 && requiredDiscards != null && requiredDiscards.Value == 1)
            {
                selectAndDiscardE = SelectAndDiscardCard(hero, optional, criteria, storedResults, selectionType, null, responsibleTurnTaker, cardSource);
            }
            else
            {
                // Finding no matching cards only sends a message when a filter was given. There is
                // no early return, so control still goes on to build the selection below.
                if (FindCardsWhere(criteria, true).Count() == 0)
                {
                    if (isMatchingDiscard)
                    {
                        string message = GetTryToDiscardCardMessage(hero, cardCriteria.Criteria, cardCriteria.Description());
                        IEnumerator e = SendMessageAction(message, Priority.High, cardSource, null, true);
                        if (UseUnityCoroutines)
                        {
                            yield return this.StartCoroutine(e);
                        }
                        else
                        {
                            this.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                }

                // A mandatory discard whose count covers the whole hand turns auto-decide on. For
                // example, a 3-card hand with numberOfCards 3 and requiredDiscards null or at
                // least 3 sets it; requiredDiscards 2 leaves the caller's value.
                if (!optional && numberOfCards != null && numberOfCards.Value >= hero.NumberOfCardsInHand)
                {
                    if (requiredDiscards == null || requiredDiscards.Value >= hero.NumberOfCardsInHand)
                    {
                        allowAutoDecide = true;
                    }
                }

                // The whole-hand shortcut also needs a non-null requiredDiscards, so a null
                // requiredDiscards never takes it. For example, a hand of 2 with numberOfCards 2,
                // requiredDiscards 2, no filter and ShouldAutoDiscardHand true discards the top
                // card twice with no decision.
                if(allowAutoDecide && !isMatchingDiscard && requiredDiscards != null && requiredDiscards.Value >= hero.NumberOfCardsInHand && ShouldAutoDiscardHand())
                {
                    // The hand count is read again on each pass, and the current TopCard is
                    // discarded until the hand is empty. No decision is passed to DiscardCard on
                    // this path.
                    while (hero.HeroTurnTaker.Hand.Cards.Count() > 0)
                    {
                        IEnumerator discardE = DiscardCard(hero, hero.HeroTurnTaker.Hand.TopCard, null, responsibleTurnTaker, storedResults, cardSource: cardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return this.StartCoroutine(discardE);
                        }
                        else
                        {
                            this.ExhaustCoroutine(discardE);
                            yield return null;
                        }
                    }
                }
                else
                {
                    // The general path: the hero picks cards under the hand-limited criteria. Each
                    // selection is discarded with that single-card decision recorded as its cause,
                    // and gameAction and extraInfo go to the decision for context.
                    SelectCardsDecision scd = new SelectCardsDecision(this, hero, criteria, selectionType, numberOfCards, optional, requiredDiscards, false, allowAutoDecide, false, dynamicNumberOfCards, gameAction: gameAction, extraInfo: extraInfo, cardSource: cardSource);
                    selectAndDiscardE = SelectCardsAndDoAction(scd, (SelectCardDecision d) => DiscardCard(hero, d.SelectedCard, d.ToEnumerable<IDecision>(), responsibleTurnTaker, storedResults, cardSource: cardSource), cardSource: cardSource, gameAction: gameAction);
                }
            }
            // selectAndDiscardE stays null on the whole-hand and message-only paths, so this block
            // runs only the single-card or multi-card selection.
            if (selectAndDiscardE != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectAndDiscardE);
                }
                else
                {
                    this.ExhaustCoroutine(selectAndDiscardE);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Restores amount HP to targets the hero chooses. By default this is one target, taken
        /// from in-play cards with game text.
        /// </summary>
        public IEnumerator SelectAndGainHP(HeroTurnTakerController hero, int amount, bool optional = false, Func<Card, bool> additionalCriteria = null, int numberOfTargets = 1, int? requiredDecisions = null, bool allowAutoDecide = false, CardSource cardSource = null)
        {
            Func<Card, bool> criteria = (Card c) => c.IsInPlayAndHasGameText && c.IsTarget;
            if (additionalCriteria != null)
            {
                // additionalCriteria narrows the base target filter rather than replacing it, so
                // non-targets and cards without game text stay excluded.
                criteria = (Card c) => c.IsInPlayAndHasGameText && c.IsTarget && additionalCriteria(c);
            }
            // The default of one target is passed as the selection count, and requiredDecisions
            // and allowAutoDecide are forwarded unchanged.
            SelectCardsDecision decision = new SelectCardsDecision(this, hero, criteria, SelectionType.GainHP, numberOfTargets, optional, requiredDecisions, true, allowAutoDecide, false, cardSource: cardSource);

            IEnumerator selectE = this.SelectCardsAndDoAction(decision, (SelectCardDecision d) => this.GainHP(d.SelectedCard, amount, cardSource: cardSource));

            if (UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectE);
            } else
            {
                this.ExhaustCoroutine(selectE);
                yield return null;
            }
            yield break;
        }

        public IEnumerator SelectAndMoveCard(HeroTurnTakerController hero, Func<Card, bool> criteria, Location toLocation, bool toBottom = false, bool optional = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
		{
			// The optional parameter decides whether the move may be declined. The decision is
			// stored before it resolves, so the caller can read its
			// selection afterwards.
			SelectCardDecision decision = new SelectCardDecision(this, hero, SelectionType.MoveCard, this.FindCardsWhere(criteria, true), optional, false, null, null, null, null, null, false, true, cardSource);
			if (storedResults != null)
			{
				storedResults.Add(decision);
			}
			// Candidates come from FindCardsWhere with the caller's criteria, so they may sit in
			// any location. The chosen card goes to toLocation, with toBottom, isPutIntoPlay and
			// playIfMovingToPlayArea forwarded to MoveCard.
			IEnumerator selectAndMoveE = this.SelectCardAndDoAction(decision, (SelectCardDecision d) => this.MoveCard(hero, d.SelectedCard, toLocation, toBottom, isPutIntoPlay, playIfMovingToPlayArea, null, false, null, null, null, false, false, null, false, false, cardSource), true);

			if (UseUnityCoroutines)
			{
				yield return this.StartCoroutine(selectAndMoveE);
			}
			else
			{
				this.ExhaustCoroutine(selectAndMoveE);
				yield return null;
			}
			yield break;
		}

        /// <summary>
        /// Moves a card from a chosen hero's trash to a location that depends on that hero. The
        /// hero is picked first, then the card, each with its own optional flag.
        /// </summary>
        public IEnumerator SelectHeroToMoveCardFromTrash(HeroTurnTakerController hero, Func<HeroTurnTakerController, Location> toLocation, bool optionalSelectHero = false, bool optionalMoveCard = true, bool allowAutoDecide = false, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<SelectTurnTakerDecision> storedResults = null, LinqCardCriteria cardCriteria = null, CardSource cardSource = null)
        {
            if (cardCriteria == null)
            {
                cardCriteria = new LinqCardCriteria((Card c) => true);
            }

            // Every hero must be incapacitated, out of the game, or without a matching trash card
            // for the message to be sent. The text says "to play" whatever toLocation is.
            if (AllHeroes.All((HeroTurnTaker htt) => htt.IsIncapacitatedOrOutOfGame || htt.Trash.Cards.Where(cardCriteria.Criteria).Count() == 0))
            {

                IEnumerator e = this.SendMessageAction("No heroes have any " + cardCriteria.GetDescription() + " in their trash to play.", Priority.High, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                }
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            else
            {
                // The hero filter only checks for a non-empty trash, not for cardCriteria, which
                // is forwarded separately for the card pick. A hero whose trash holds only
                // non-matching cards can therefore still be offered.
                IEnumerator selectE = this.SelectHeroToMoveCard(hero, (HeroTurnTakerController h) => h.TurnTaker.Trash, toLocation, optionalSelectHero, optionalMoveCard, allowAutoDecide, toBottom, isPutIntoPlay, playIfMovingToPlayArea, new LinqTurnTakerCriteria((TurnTaker h) => h.Trash.Cards.Count() > 0, "heroes with cards in their trash"), storedResults, cardCriteria, cardSource);

                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectE);
                }
                else
                {
                    this.ExhaustCoroutine(selectE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Offers the player a list of functions and runs the chosen one, skipping the prompt when
        /// only one mandatory choice is left.
        /// </summary>
        public IEnumerator SelectAndPerformFunction(SelectFunctionDecision selectFunction, List<SelectFunctionDecision> storedResults = null, IEnumerable<Card> associatedCards = null)
        {
			// The decision is stored before its choices are filtered, so the stored object is the
			// same one whose Choices get replaced below.
			if (storedResults != null)
			{
				storedResults.Add(selectFunction);
			}
			List<Function> choices = new List<Function>();
			foreach (Function fn in selectFunction.Choices)
			{
				// A function is hidden only when OnlyDisplayIfTrue is set and false; a null value
				// always shows it.
				if (fn.OnlyDisplayIfTrue != null && !fn.OnlyDisplayIfTrue.Value)
				{
					continue;
				}
				choices.Add(fn);
			}
			// The filtered list is written back onto the caller's decision, so the hidden
			// functions are gone from it afterwards.
			selectFunction.Choices = choices;
			// Three cases follow. Several choices, or one optional choice, prompt the player. One
			// mandatory choice is picked automatically. No choices at all send
			// NoSelectableFunctionMessage when one is set.
			if (selectFunction.Choices.Count() > 1 || (selectFunction.Choices.Count() == 1 && selectFunction.IsOptional))
			{
				IEnumerator decisionE = this.MakeDecisionAction(selectFunction, true);
				if (UseUnityCoroutines)
				{
					yield return this.StartCoroutine(decisionE);
				}
				else
				{
					this.ExhaustCoroutine(decisionE);
					yield return null;
				}
			}
			else if (selectFunction.Choices.Count() == 1 && !selectFunction.IsOptional)
			{
				Function fn = selectFunction.Choices.First<Function>();
				if (fn.ForcedActionMessage != null)
				{
					IEnumerator message = this.SendMessageAction(fn.ForcedActionMessage, Priority.Medium, selectFunction.CardSource, null, true);
					if (UseUnityCoroutines)
					{
						yield return this.StartCoroutine(message);
					}
					else
					{
						this.ExhaustCoroutine(message);
						yield return null;
					}
				}
				// The single mandatory function is selected directly on the decision, without
				// MakeDecisionAction. Its ForcedActionMessage, if any, is shown first.
				selectFunction.SelectedFunction = selectFunction.Choices.First<Function>();
				selectFunction.FinishedSelecting = true;
			}
			else if (selectFunction.NoSelectableFunctionMessage != null)
			{
				IEnumerator message = this.SendMessageAction(selectFunction.NoSelectableFunctionMessage, Priority.Medium, selectFunction.CardSource, associatedCards, true);
				if (UseUnityCoroutines)
				{
					yield return this.StartCoroutine(message);
				}
				else
				{
					this.ExhaustCoroutine(message);
					yield return null;
				}
			}
            // A function runs only when the decision reports Completed and has a SelectedFunction.
            // With zero choices, or a declined optional choice, nothing runs.
            if (selectFunction.Completed && selectFunction.SelectedFunction != null)
            {
                IEnumerator functionE = selectFunction.SelectedFunction.FunctionToExecute.Invoke();
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(functionE);
                }
                else
                {
                    this.ExhaustCoroutine(functionE);
                    yield return null;
                }
            }
            yield break;
        }

		public IEnumerator SelectAndPlayCard(HeroTurnTakerController hero, Func<Card, bool> criteria, bool optional, bool isPutIntoPlay = false, CardSource cardSource = null, string noValidCardsMessage = null)
		{
			// The criterion decides where the cards come from; it is not limited to the hand.
			IEnumerable<Card> selectableCards = this.FindCardsWhere(criteria, true);
			// With no matching cards and no noValidCardsMessage, the method ends silently.
			if (selectableCards.Count<Card>() > 0)
			{
				// Hands the found cards to the overload below, which builds the decision.
				IEnumerator selectAndPlayE = this.SelectAndPlayCard(hero, selectableCards, optional, isPutIntoPlay, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectAndPlayE);
                }
                else
                {
                    this.ExhaustCoroutine(selectAndPlayE);
                    yield return null;
                }
            }
			else if (noValidCardsMessage != null)
			{
				IEnumerator e = SendMessageAction(noValidCardsMessage, Priority.High, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                }
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }
			yield break;
		}

		public IEnumerator SelectAndPlayCard(HeroTurnTakerController hero, IEnumerable<Card> choices, bool optional = false, bool isPutIntoPlay = false, CardSource cardSource = null)
		{
            // isPutIntoPlay picks the selection type shown to the player and is also passed on to
            // PlayCard.
            SelectionType selectionType = (isPutIntoPlay ? SelectionType.PutIntoPlay : SelectionType.PlayCard);
            SelectCardDecision decision = new SelectCardDecision(this, hero, selectionType, choices, optional, false, null, null, null, null, null, false, true, cardSource);
			// Each selected card is played through PlayCard with this hero as the controller. No
			// stored results are collected in this overload.
			IEnumerator selectAndPlayE = this.SelectCardAndDoAction(decision, (SelectCardDecision d) => this.PlayCard(hero, d.SelectedCard, isPutIntoPlay, null, false, null, null, false, null, null, null, false, false, true, cardSource), true);

            if (UseUnityCoroutines)
            {
                yield return this.StartCoroutine(selectAndPlayE);
            }
            else
            {
                this.ExhaustCoroutine(selectAndPlayE);
                yield return null;
            }
            yield break;
		}

        /// <summary>
        /// Plays one card from the hand, and asks again if the chosen play turns out not to be
        /// possible.
        /// </summary>
        public IEnumerator SelectAndPlayCardFromHand(HeroTurnTakerController hero, bool optional, List<PlayCardAction> storedResults = null, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, bool associateCardSource = false, bool canBeCancelled = true, CardSource cardSource = null)
        {
			// Once the game is over, the method does nothing and sends no message.
			if (!this.IsGameOver)
			{
				Func<Card, bool> criteria = (cardCriteria != null) ? cardCriteria.Criteria : null;
				string criteriaDescription = (cardCriteria != null) ? cardCriteria.GetDescription() : null;
				// A non-null message means nothing valid can be played, so the hero is told why
				// instead of being asked to choose.
				string message = this.GetTryToPlayCardMessage(hero, isPutIntoPlay, criteria, criteriaDescription, canBeCancelled);
				if (message == null)
				{
					// A one-element array lets PlayCardIfAble report back through a shared
					// reference, which an iterator's ref parameters could not do. It is reset to
					// true at the start of each pass, so the loop repeats only when that call sets
					// it to false.
					bool[] wasSuccessful = new bool[1];
					while (!wasSuccessful[0])
					{
						wasSuccessful[0] = true;
						SelectionType selectionType = SelectionType.PlayCard;
						if (isPutIntoPlay)
						{
							selectionType = SelectionType.PutIntoPlay;
						}
						// The choices are rebuilt on every pass, so a retry sees the hand as it is
						// after the previous attempt.
						IEnumerable<Card> choices = this.GetAllCardsInHand(hero);
						if (cardCriteria != null)
						{
							choices = from card in choices
									  where cardCriteria.Criteria(card)
									  select card;
						}
                        SelectCardDecision decision = new SelectCardDecision(this, hero, selectionType, choices, optional, false, null, null, null, null, null, false, canBeCancelled, cardSource);
                        // canBeCancelled is given both to the decision and as
                        // SelectCardAndDoAction's final argument, as well as to PlayCardIfAble.
                        IEnumerator selectAndPlayE = this.SelectCardAndDoAction(decision, (SelectCardDecision d) => this.PlayCardIfAble(hero, d.SelectedCard, wasSuccessful, isPutIntoPlay, storedResults, associateCardSource, canBeCancelled, cardSource), canBeCancelled);

                        if (UseUnityCoroutines)
                        {
                            yield return this.StartCoroutine(selectAndPlayE);
                        }
                        else
                        {
                            this.ExhaustCoroutine(selectAndPlayE);
                            yield return null;
                        }
                    }
				}
				else
				{
					IEnumerator e = this.SendMessageAction(message, Priority.High, cardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return this.StartCoroutine(e);
                    }
                    else
                    {
                        this.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
            }
			yield break;
        }

		/// <summary>
		/// Plays several cards from the hand, up to numberOfCards or the dynamic count.
		/// requiredCards sets how many must be played.
		/// </summary>
		public IEnumerator SelectAndPlayCardsFromHand(HeroTurnTakerController hero, int numberOfCards, bool optional, int? requiredCards = null, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, List<PlayCardAction> storedResults = null, CardSource cardSource = null, Func<int> dynamicNumberOfCards = null)
		{
			Func<Card, bool> criteria = (Card card) => card.Location == hero.HeroTurnTaker.Hand;
			string criteriaDescription = null;
			if (cardCriteria != null)
			{
				// The hand-location test is kept when cardCriteria is added, so the selection
				// never reaches cards outside this hero's hand.
				criteria = (Card card) => card.Location == hero.HeroTurnTaker.Hand && cardCriteria.Criteria(card);
				criteriaDescription = cardCriteria.GetDescription();
			}
			// canBeCancelled is left at its default of true, so the "prevented from playing" check
			// applies unless isPutIntoPlay is set.
			string message = GetTryToPlayCardMessage(hero, isPutIntoPlay, criteria, criteriaDescription);
			if (message == null)
			{
				SelectionType selectionType = isPutIntoPlay ? SelectionType.PutIntoPlay : SelectionType.PlayCard;
				// Auto-decide is always false here, so the hero confirms each pick even when the
				// choices are forced.
				SelectCardsDecision decision = new SelectCardsDecision(this, hero, criteria, selectionType, numberOfCards, optional, requiredCards, false, false, false, dynamicNumberOfCards, cardSource: cardSource);
				IEnumerator selectAndPlayE = this.SelectCardsAndDoAction(decision, (SelectCardDecision d) => this.PlayCard(hero, d.SelectedCard, isPutIntoPlay, null, false, null, null, false, null, storedResults, null, false, false, true, cardSource), null, null, null, null);

                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(selectAndPlayE);
                }
                else
                {
                    this.ExhaustCoroutine(selectAndPlayE);
                    yield return null;
                }
            }
			else
			{
				IEnumerator e = this.SendMessageAction(message, Priority.High, cardSource);
                if (UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(e);
                }
                else
                {
                    this.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }

		/// <summary>
		/// Returns why the hero cannot play a matching card, or null when at least one playable
		/// card passes cardCriteria. The checks run in this order: empty hand, blocked play, no
		/// playable card, no playable match.
		/// </summary>
		public string GetTryToPlayCardMessage(HeroTurnTakerController hero, bool isPutIntoPlay = false, Func<Card, bool> cardCriteria = null, string criteriaDescription = null, bool canBeCancelled = true)
		{
			string message = null;
			if (!hero.HasCardsInHand)
			{
				message = hero.Name + " has no cards in their hand to play.";
			}
			else if (!hero.CanPlayCards && !isPutIntoPlay && canBeCancelled)
			{
				// Play is blocked only when no card is found as the cause, so the message stays
				// null and the playable-card checks are skipped. A put-into-play, or a play that
				// cannot be cancelled, skips this branch entirely.
				Card source = this.DoesAnyCardPreventAction<PlayCardAction>(hero);
				if (source != null)
				{
					message = source.Title + " prevented " + hero.Name + " from playing cards.";
				}
			}
			else
			{
				// Playability is checked without the criteria first, so the hero is told "no
				// playable cards" before the narrower "no playable matching cards" message.
				IEnumerable<Card> playableCards = this.GetPlayableCardsInHand(hero, isPutIntoPlay, null, canBeCancelled);
				if (playableCards.Count<Card>() == 0)
				{
					message = hero.Name + " has no playable cards in their hand.";
				}
				else if (cardCriteria != null && playableCards.Where(cardCriteria).Count() == 0)
				{
					// Both matching messages name the criteria only when a description exists;
					// otherwise the generic "matching cards" wording is used.
					if (criteriaDescription != null)
					{
						message = string.Format("{0} has no playable {1} in their hand.", hero.Name, criteriaDescription);
						// One specific hero identifier gets an extra flavor sentence added to the
						// message.
						if (hero.TurnTaker.Identifier == "Guise")
						{
							message += " Gotta get more cards to play!";
						}
					}
					else
					{
						message = string.Format("{0} has no playable matching cards in their hand.", hero.Name);
					}
				}
			}
			return message;
		}

		/// <summary>
		/// Returns why the hero cannot discard a matching card, or null when a matching card
		/// exists. Unlike the play check, it tests the raw hand contents, with no playability or
		/// prevention check.
		/// </summary>
		public string GetTryToDiscardCardMessage(HeroTurnTakerController hero, Func<Card, bool> cardCriteria = null, string criteriaDescription = null)
		{
			string message = null;
			if (!hero.HasCardsInHand)
			{
				message = hero.Name + " has no cards in their hand to discard.";
			}
			else if (cardCriteria != null && hero.HeroTurnTaker.Hand.Cards.Where(cardCriteria).Count() == 0)
			{
				if (criteriaDescription != null)
				{
					message = string.Format("{0} has no {1} in their hand.", hero.Name, criteriaDescription);
					if (hero.TurnTaker.Identifier == "Guise")
					{
						message += " You'll never take my cards!";
					}
				}
				else
				{
					message = string.Format("{0} has no matching cards in their hand.", hero.Name);
				}
			}
			return message;
		}
	}
} // end namespace
