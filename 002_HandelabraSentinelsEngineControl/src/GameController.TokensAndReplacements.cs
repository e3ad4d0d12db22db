using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using System.Reflection;
using System.Diagnostics;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
	    // perform a token removal action
	    public IEnumerator RemoveTokensFromPool(TokenPool pool, int numberOfTokens, List<RemoveTokensFromPoolAction> storedResults, bool optional, GameAction gameAction, CardSource cardSource)
	    {
		    // whether we carry on or not
		    bool proceed = true;

		    // see if we want to make it optional first
		    if (optional)
		    {
			    // Optional removal starts declined, so if the player never answers, nothing is
			    // removed.
			    proceed = false;

			    // default selectiontype is to remove tokens
			    var selectionType = SelectionType.RemoveTokens;

			    // we'll now set the selectionType to be no effect if the pool doesn't hold enough tokens
			    if (pool.CurrentValue < numberOfTokens)
			    {
				    // Tells the player up front that removing this many tokens from a pool holding
				    // fewer would have no effect, e.g. removing 3 from a pool at 2.
				    selectionType = SelectionType.RemoveTokensToNoEffect;
			    }

			    // this is the decision to remove the tokens or not
			    var yesNo = new YesNoAmountDecision
			    (
				    this,
				    FindCardController(pool.CardWithTokenPool).DecisionMaker,
				    selectionType,
				    numberOfTokens,
				    false,
				    false,
				    gameAction,
				    cardSource: cardSource
			    );

			    // this is the coroutine that runs the decision
			    var yesOrNoRoutine = MakeDecisionAction(yesNo);

			    // determine whether it should be synchronous or normal
			    if (UseUnityCoroutines)
			    {
				    // if we're using unity coroutines, use the standard runner
				    yield return StartCoroutine(yesOrNoRoutine);
			    }
			    else
			    {
				    // if we're not using unity, exhaust the enumerator
				    ExhaustCoroutine(yesOrNoRoutine);

				    // this isn't unity so there is no waiting for the end of the frame
				    yield return null;
			    }

			    // only proceed if the answer was yes
			    if (yesNo.Answer.HasValue)
			    {
				    // A null answer leaves proceed false, so only an explicit yes removes tokens.
				    proceed = yesNo.Answer.Value;
			    }
		    }

		    // only do the removal if this was not declined
		    if (proceed)
		    {
			    // build the action
			    RemoveTokensFromPoolAction removeTokens = null;

			    // When a card causes the removal, the action is attributed to that card source;
			    // otherwise the controller itself is the source.
			    if (cardSource != null)
			    {
				    removeTokens = new RemoveTokensFromPoolAction(cardSource, pool, numberOfTokens);
			    }
			    else
			    {
				    removeTokens = new RemoveTokensFromPoolAction(this, pool, numberOfTokens);
			    }

			    // store the results
			    if (storedResults != null)
			    {
				    // The action is stored before it runs, so callers can read its outcome after
				    // this coroutine finishes even if it was changed or cancelled while running.
				    storedResults.Add(removeTokens);
			    }

			    // The removal itself is not guarded against a pool smaller than the request;
			    // handling that falls to the action.
			    var removeTokensIenumerator = DoAction(removeTokens);

			    // determine whether it should be synchronous or normal
			    if (UseUnityCoroutines)
			    {
				    // if we're using unity coroutines, use the standard runner
				    yield return StartCoroutine(removeTokensIenumerator);
			    }
			    else
			    {
				    // if we're not using unity, exhaust the enumerator
				    ExhaustCoroutine(removeTokensIenumerator);

				    // this isn't unity so there is no waiting for the end of the frame
				    yield return null;
			    }
		    }
	    }

	    // perform a token move action
	    public IEnumerator MoveTokensFromPoolToPool(TokenPool fromPool, TokenPool toPool, int numberOfTokens, CardSource cardSource)
	    {
		    // build the action according to cardsource
		    MoveTokensFromPoolToPoolAction moveTokens = null;

		    // As with token removal, the acting card source is preferred over the controller when
		    // one is given.
		    if (cardSource != null)
		    {
			    moveTokens = new MoveTokensFromPoolToPoolAction(cardSource, fromPool, toPool, numberOfTokens);
		    }
		    else
		    {
			    moveTokens = new MoveTokensFromPoolToPoolAction(this, fromPool, toPool, numberOfTokens);
		    }

		    // do the action
		    var moveTokensIenumerator = DoAction(moveTokens);

		    // determine whether it should be synchronous or normal
		    if (UseUnityCoroutines)
		    {
			    // if we're using unity coroutines, use the standard runner
			    yield return StartCoroutine(moveTokensIenumerator);
		    }
		    else
		    {
			    // if we're not using unity, exhaust the enumerator
			    ExhaustCoroutine(moveTokensIenumerator);

			    // this isn't unity so there is no waiting for the end of the frame
			    yield return null;
		    }
	    }

        // overwrites references to card A with cardB
        public void ReplaceStatusEffectReferences(Card cardA, Card cardB)
        {
            // Redirects status effects that point at cardA so they point at cardB instead, for
            // cases where one card stands in for another.
            _statusEffectManager.ReplaceStatusEffectReferences(cardA, cardB);
        }

	    // returns the index of the most recent trigger from the trigger manager
	    public int GetMostRecentTriggerIndex()
	    {
		    // Passed straight to the trigger manager.
		    return _triggerManager.GetMostRecentTriggerIndex();
	    }

	    /// <summary>
	    /// Retrieves the card controller for a given card via the game controller.
	    /// 
	    /// Then uses reflection to run a method on that card controller.
	    /// </summary>
	    public IEnumerator RunReflectionEnumerator(Card cardWithMethod, string methodToExecute, object[] parameters)
	    {
		    // find the card controller
			CardController cardController = FindCardController(cardWithMethod);

		    // check if we found the card controller
		    if (cardController != null)
		    {
			    // get the method
			    MethodInfo method = cardController.GetType().GetMethod(methodToExecute);

			    // check if we have a method
			    if (method != null)
			    {
				    // call the method, passing the card controller where the method lies and the parameters we want
				    var reflectionEnumerator = (IEnumerator)method.Invoke(cardController, parameters);

				    // determine whether it should be synchronous or normal
				    if (UseUnityCoroutines)
				    {
					    // if we're using unity coroutines, use the standard runner
					    yield return StartCoroutine(reflectionEnumerator);
				    }
				    else
				    {
					    // if we're not using unity, exhaust the enumerator
					    ExhaustCoroutine(reflectionEnumerator);

					    // this isn't unity so there is no waiting for the end of the frame
					    yield return null;
				    }
			    }
			    else
			    {
					// otherwise, we didn't find the method
					Log.Warning("Card controller for "+cardController.Card.Title+" does not have a public method called \""+methodToExecute+"\".");
			    }
		    }
		    else
		    {
			    // otherwise, we didn't find the card controller
				Log.Warning("There was no card controller for "+cardWithMethod.Title+" to run method \""+methodToExecute+"\".");
		    }
		}

        /// <summary>
        /// Asks every card controller that replaces cards. Ask-all calls here pass true, while the
        /// turn order query passes false; a null return is read as no replacement.
        /// </summary>
        public Card DoesCardGetReplaced(Card card, CardSource cardSource)
        {
            // The lambda captures card and cardSource, so each controller is asked about the same
            // pair.
            Func<CardController, Card> func = cc => cc.AskIfCardIsReplaced(card, cardSource);
            return AskAllCardControllersInList(CardControllerListType.ReplacesCards, func, true);
        }

        /// <summary>
        /// Same replacement query, asked of controllers that replace card sources.
        /// </summary>
        public CardSource DoesCardSourceGetReplaced(CardSource cardSource)
        {
            Func<CardController, CardSource> func = cc => cc.AskIfCardSourceIsReplaced(cardSource);
            return AskAllCardControllersInList(CardControllerListType.ReplacesCardSource, func, true);
        }

        /// <summary>
        /// Same replacement query, asked of controllers that replace turn taker controllers.
        /// </summary>
        public TurnTakerController DoesTurnTakerControllerGetReplaced(TurnTakerController ttc, CardSource cardSource)
        {
            Func<CardController, TurnTakerController> func = cc => cc.AskIfTurnTakerControllerIsReplaced(ttc, cardSource);
            return AskAllCardControllersInList(CardControllerListType.ReplacesTurnTakerController, func, true);
        }

	    /// <summary>
	    /// Only other hero turn takers are offered; the giver is excluded by the criteria.
	    /// </summary>
	    public IEnumerator GiveHighFiveToAnotherHero(HeroTurnTakerController decisionMaker, List<GiveHighFiveAction> storedResults, CardSource cardSource)
	    {
		    Func<TurnTaker, bool> criteria = (TurnTaker tt) => tt.IsHero && tt != decisionMaker.TurnTaker;
		    List<SelectTurnTakerDecision> storedResultsTT = new List<SelectTurnTakerDecision>();
		    // The selection is not optional, but the result is still checked below because the
		    // list can come back empty.
		    IEnumerator routine = SelectTurnTaker(decisionMaker, SelectionType.GiveHighFive, false, false, storedResultsTT, criteria, null, null, cardSource);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(routine);
		    }
		    else
		    {
				ExhaustCoroutine(routine);
			    yield return null;
		    }

		    // Nothing happens if no hero was selected, for example when no other hero is in the
		    // game.
		    SelectTurnTakerDecision storedResultsTurnTaker = storedResultsTT.FirstOrDefault();
		    if (storedResultsTurnTaker != null && storedResultsTurnTaker.SelectedTurnTaker != null && storedResultsTurnTaker.SelectedTurnTaker.IsHero)
		    {
				// The selected turn taker is checked to be a hero before the hero conversion.
				HeroTurnTakerController selectedHero = FindHeroTurnTakerController(storedResultsTurnTaker.SelectedTurnTaker.ToHero());
				routine = this.GiveHighFive(decisionMaker, selectedHero, storedResults, cardSource);
			    if (UseUnityCoroutines)
			    {
				    yield return StartCoroutine(routine);
			    }
			    else
			    {
				    ExhaustCoroutine(routine);
				    yield return null;
			    }
		    }

	    }

		/// <summary>
		/// Builds and runs a high five between two given heroes, with no check that they differ.
		/// </summary>
		public IEnumerator GiveHighFive(HeroTurnTakerController highFiveGiver, HeroTurnTakerController highFiveReceiver, List<GiveHighFiveAction> storedResults, CardSource cardSource)
		{
			GiveHighFiveAction action = null;
			if (cardSource != null)
			{
				action = new GiveHighFiveAction(cardSource, highFiveGiver, highFiveReceiver);
			}
			else
			{
				action = new GiveHighFiveAction(this, highFiveGiver, highFiveReceiver);
			}

			// The action is recorded before it runs, so the caller sees it even if it is cancelled
			// while running.
			if (storedResults != null)
			{
				storedResults.Add(action);
			}

			var doAction = DoAction(action);

			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// Builds and runs the air guitar action for one hero, attributed to the card source when
		/// one is given.
		/// </summary>
		public IEnumerator PlayAirGuitar(HeroTurnTakerController guitarist, CardSource cardSource)
		{
			PlayAirGuitarAction action = null;
			if (cardSource != null)
			{
				action = new PlayAirGuitarAction(cardSource, guitarist);
			}
			else
			{
				action = new PlayAirGuitarAction(this, guitarist);
			}

			var doAction = DoAction(action);

			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// Evaluated lazily, so the criteria run each time the result is enumerated, over every
		/// turn taker's phases.
		/// </summary>
		public IEnumerable<TurnPhase> FindTurnPhasesWhere(Func<TurnPhase, bool> turnPhaseCriteria)
        {
            return from tp in AllTurnTakers.SelectMany(tt => tt.TurnPhases)
                   where turnPhaseCriteria(tp)
                   select tp;
        }

        /// <summary>
        /// Returns null when the turn taker has no phase of that kind.
        /// </summary>
        public TurnPhase FindTurnPhase(TurnTaker tt, Phase phase)
        {
            return FindTurnPhasesWhere(p => p.TurnTaker == tt && p.Phase == phase).FirstOrDefault();
        }

	    /// <summary>
	    /// Starts from the game's default order and lets card controllers override it.
	    /// </summary>
	    public TurnTaker FindNextTurnTaker()
	    {
		    // get the next turntaker following the game engine approach
		    TurnTaker correctNextTurnTaker = Game.FindNextTurnTaker();;

		    // do we have a card that wants to modify this?
			var changeTurnTakerResult = AskAllCardControllersInList(CardControllerListType.ChangesTurnTakerOrder, cc => cc.AskIfTurnTakerOrderShouldBeChanged(ActiveTurnTaker, correctNextTurnTaker), false);

			// we have defaults that ignore the result so we need to check if we have the result or not and then adjust the turntaker
			if (changeTurnTakerResult != null)
			{
				// A null answer from the controllers keeps the default next turn taker.
				correctNextTurnTaker = changeTurnTakerResult;
			}

		    // Callers always get the default turn taker when no card changes the order.
		    return correctNextTurnTaker;
	    }

	    /// <summary>
	    /// The decision is stored before it is made, so callers read the chosen word from it
	    /// afterwards.
	    /// </summary>
	    public IEnumerator SelectWord(HeroTurnTakerController hero, IEnumerable<string> words, SelectionType selectionType, List<SelectWordDecision> storedResults, bool optional, CardSource cardSource)
	    {
		    SelectWordDecision decision = new SelectWordDecision(this, hero, selectionType, words, optional, cardSource);
		    if (storedResults != null)
		    {
			    storedResults.Add(decision);
		    }
		    // Running the decision fills in the stored decision object.
		    IEnumerator coroutineForDecision = this.MakeDecisionAction(decision);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(coroutineForDecision);
		    }
		    else
		    {
			    ExhaustCoroutine(coroutineForDecision);
			    yield return null;
		    }
	    }

        /// <summary>
        /// Offers choices from the box filtered by identifier; the decision is stored before it is
        /// made so the caller can read the choice.
        /// </summary>
        public IEnumerator SelectFromBox(HeroTurnTakerController hero, Func<string, bool> identifierCriteria, SelectionType selectionType, List<SelectFromBoxDecision> storedResults, bool optional, CardSource cardSource)
	    {
		    SelectFromBoxDecision decision = new SelectFromBoxDecision(this, hero, selectionType, identifierCriteria, optional, cardSource);
		    if (storedResults != null)
		    {
			    storedResults.Add(decision);
		    }
		    IEnumerator coroutineForDecision = this.MakeDecisionAction(decision);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(coroutineForDecision);
		    }
		    else
		    {
			    ExhaustCoroutine(coroutineForDecision);
			    yield return null;
		    }
	    }

	    /// <summary>
	    /// Shuffles only the play-area cards that match the criteria.
	    /// </summary>
	    public IEnumerator ShuffleCardsInPlayArea(TurnTakerController whosePlayArea, LinqCardCriteria cardCriteria, List<ShuffleCardsInPlayAreaAction> storedResults = null, CardSource cardSource = null)
	    {
		    ShuffleCardsInPlayAreaAction action = null;
		    if (cardSource != null)
		    {
			    action = new ShuffleCardsInPlayAreaAction(cardSource, whosePlayArea, cardCriteria);
		    }
		    else
		    {
			    action = new ShuffleCardsInPlayAreaAction(this, whosePlayArea, cardCriteria);
		    }

		    if (storedResults != null)
		    {
			    storedResults.Add(action);
		    }

		    var routine = DoAction(action);
		    if (UseUnityCoroutines)
		    {
				yield return StartCoroutine(routine);
		    }
		    else
		    {
				ExhaustCoroutine(routine);
				yield return null;
		    }
		}

	    /// <summary>
	    /// A null result list means no round of damage happened, so no action is raised.
	    /// </summary>
	    public IEnumerator DoneRoundOfDamage(IEnumerable<DealDamageAction> results, CardSource cardSource)
	    {
		    if (results != null)
		    {
			    DoneRoundOfDamageAction action = null;
			    if (cardSource != null)
			    {
				    // While this action runs, the source card's own reactions to done-rounds are
				    // inhibited; otherwise a card that deals damage in response could set off
				    // another round endlessly.
				    action = new DoneRoundOfDamageAction(cardSource, results);

					// avoid a stack overflow by setting an inhibitor exception
					AddInhibitorException(cardSource.CardController, (GameAction ga) => ga is DoneRoundOfDamageAction);
			    }
			    else
			    {
				    // Without a card source there is no controller to inhibit.
				    action = new DoneRoundOfDamageAction(this, results);
			    }

			    // The inhibitor stays in place for the whole run and is removed after it
			    // completes.
			    var routine = DoAction(action);
			    if (UseUnityCoroutines)
			    {
				    yield return StartCoroutine(routine);
			    }
			    else
			    {
				    ExhaustCoroutine(routine);
				    yield return null;
			    }

				// remove the inhibitor exception again
				if( cardSource != null )
					RemoveInhibitorException(cardSource.CardController);
		    }
	    }

		/// <summary>
		/// Two choices in turn: first an incapacitated hero turn taker, then which of its character
		/// cards to flip back.
		/// </summary>
		public IEnumerator SelectAndUnincapacitateHero(HeroTurnTakerController decisionMaker, int setHitPoints, int putCardsInHand, List<UnincapacitateHeroAction> storedResults, CardSource cardSource)
		{
			// get the turntaker that is incapacitated
			List<SelectTurnTakerDecision> storedResultsHero = new List<SelectTurnTakerDecision>();
			// Only turn takers whose hero is incapacitated can be picked.
			IEnumerator coroutine = SelectHeroTurnTaker(decisionMaker, SelectionType.UnincapacitateHero, false, false, storedResultsHero, new LinqTurnTakerCriteria((TurnTaker tt) => tt.ToHero().IsIncapacitated), null, true, null, null, true, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(coroutine);
			}
			else
			{
				ExhaustCoroutine(coroutine);
				yield return null;
			}
			// No selection ends the routine without revival.
			TurnTaker selectedHero = GetSelectedTurnTaker(storedResultsHero);
			if (selectedHero != null)
			{
				// we need to find the reference to the character card
				List<Card> storedCharacter = new List<Card>();
				// The active-only flag is false because the character being revived is itself
				// incapacitated and would be filtered out otherwise.
				coroutine = FindCharacterCard(FindHeroTurnTakerController(selectedHero.ToHero()), selectedHero, SelectionType.UnincapacitateHero, storedCharacter, false);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(coroutine);
				}
				else
				{
					ExhaustCoroutine(coroutine);
					yield return null;
				}

				// get the actual value
				Card character = storedCharacter.FirstOrDefault();
				// A hero whose character card choice came back empty is skipped.
				if (character != null)
				{
					// get the card controller for the character
					CardController selectedCharacter = FindCardController(character);

					// unincapacitate this character
					coroutine = UnincapacitateHero(selectedCharacter, setHitPoints, putCardsInHand, storedResults, cardSource);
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
			// Explicit end of the routine after all branches.
			yield break;
		}

	    /// <summary>
	    /// Picks among incapacitated hero character cards in play, further limited by the optional
	    /// criteria.
	    /// </summary>
	    public IEnumerator SelectAndUnincapacitateHeroCharacter(HeroTurnTakerController decisionMaker, int setHitPoints, int? putCardsInHand, bool optional, List<UnincapacitateHeroAction> storedResults, LinqCardCriteria heroCriteria, CardSource cardSource)
	    {
		    // find all the heroes that are incapacitated
		    IEnumerable<Card> list = FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsIncapacitated, true);

		    // apply the hero criteria in addition to the above
		    if (heroCriteria != null)
		    {
			    // The criteria narrow the incapacitated cards and never add to them.
			    list = list.Where(heroCriteria.Criteria);
		    }

		    // if we have any available hero decks
		    if (list.Count() > 0)
		    {
			    // select the card with a specific description to chose from
			    SelectCardDecision cardDecision = new SelectCardDecision(this, decisionMaker, SelectionType.UnincapacitateHero, list, optional, false, null, null, null, null, null, false, true, cardSource);

			    // once we have the card, flip it
			    Func<SelectCardDecision, IEnumerator> routineBasedOnCard = new Func<SelectCardDecision, IEnumerator>((SelectCardDecision d) => UnincapacitateHero(FindCardController(d.SelectedCard), setHitPoints, putCardsInHand, storedResults, cardSource));

			    // get the routine
			    IEnumerator filterCardsRoutine = SelectCardAndDoAction(cardDecision, routineBasedOnCard, true);

			    // run the routine
			    if (UseUnityCoroutines)
			    {
				    // The chosen card is handed to the revive routine through the callback.
				    yield return StartCoroutine(filterCardsRoutine);
			    }
			    else
			    {
				    ExhaustCoroutine(filterCardsRoutine);
				    yield return null;
			    }
		    }
		    else
		    {
			    // With no candidates a message is sent instead, describing the criteria when given
			    // or using a generic wording.
			    string description = heroCriteria != null ? heroCriteria.GetDescription(true, null, null) : "incapacitated heroes";
			    // High priority so the player sees why nothing was flipped.
			    IEnumerator message = this.SendMessageAction("There are no " + description + " to flip.", Priority.High, cardSource, null, true);
			    if (UseUnityCoroutines)
			    {
				    yield return StartCoroutine(message);
			    }
			    else
			    {
				    ExhaustCoroutine(message);
				    yield return null;
			    }
			}
	    }
        
	    /// <summary>
	    /// A null count for cards put in hand is passed through unchanged to the action.
	    /// </summary>
	    public IEnumerator UnincapacitateHero(CardController heroCharacterCard, int setHitPoints, int? putCardsInHand, List<UnincapacitateHeroAction> storedResults, CardSource cardSource)
	    {
		    UnincapacitateHeroAction action = null;
		    if (cardSource != null)
		    {
			    action = new UnincapacitateHeroAction(cardSource, heroCharacterCard, setHitPoints, putCardsInHand);
		    }
		    else
		    {
			    action = new UnincapacitateHeroAction(this, heroCharacterCard, setHitPoints, putCardsInHand);
		    }

		    // Stored before running so callers can inspect the revive outcome.
		    if( storedResults != null )
		    {
			    storedResults.Add(action);
		    }

		    var routine = DoAction(action);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(routine);
		    }
		    else
		    {
			    ExhaustCoroutine(routine);
			    yield return null;
		    }
	    }

	    // Run a target entering play action
	    public IEnumerator TargetEntersPlay(Card target, CardSource cardSource)
	    {
		    // create the action
		    TargetEntersPlayAction action = null;
		    // Same pattern: the card source is credited when present.
		    if (cardSource != null)
		    {
			    action = new TargetEntersPlayAction(cardSource, target);
		    }
		    else
		    {
			    action = new TargetEntersPlayAction(this, target);
		    }

		    // run the action
		    var doAction = this.DoAction(action);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(doAction);
		    }
		    else
		    {
			    ExhaustCoroutine(doAction);
			    yield return null;
		    }
	    }

		// Run a target leaving play action
		public IEnumerator TargetLeavesPlay(Card target, CardSource cardSource)
		{
			// create the action
			TargetLeavesPlayAction action = null;
			// Same pattern as entering play: the card source is credited when present.
			if (cardSource != null)
			{
				action = new TargetLeavesPlayAction(cardSource, target);
			}
			else
			{
				action = new TargetLeavesPlayAction(this, target);
			}

			// run the action
			var doAction = this.DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// Captures the current call stack as text, for logging.
		/// </summary>
		public static string GetStackTrace()
		{
			return new StackTrace().ToString();
		}

	    /// <summary>
	    /// Fills storedResults with at most one character card; it may add nothing when no card
	    /// qualifies or no choice is made.
	    /// </summary>
	    public IEnumerator FindCharacterCard(HeroTurnTakerController decisionMaker, TurnTaker tt, SelectionType selectionType, List<Card> storedResults, bool activeOnly = true, Func<Card, bool> additionalCriteria = null, IEnumerable<DealDamageAction> damageInfo = null, CardSource cardSource = null)
	    {
			// if the hero has multiple character cards, check if they have chosen
			if (tt.HasMultipleCharacterCards)
			{
				// get the list of available cards
				IEnumerable<Card> availableCards = tt.CharacterCards;

				// restrict the cards if active only is true
				if (activeOnly)
				{
					// Incapacitated and out-of-game characters are excluded unless the caller asks
					// for all.
					availableCards = availableCards.Where(c => !c.IsIncapacitatedOrOutOfGame);
				}

				// apply any additional criteria
				if (additionalCriteria != null)
				{
					availableCards = availableCards.Where(additionalCriteria);
				}

				// avoid the decision if there is only one character card
				if (availableCards.Count() == 1)
				{
					// A single candidate is taken without asking the player.
					storedResults.Add(availableCards.First());
				}
				else if (availableCards.Count() > 1)
				{
					// otherwise, we need to make the decision to choose one
					List<SelectCardDecision> storedDecision = new List<SelectCardDecision>();
					// The choice is mandatory, yet the result is still checked for null below.
					IEnumerator selectCard = SelectCardAndStoreResults(decisionMaker, selectionType, availableCards, storedDecision, false, damageInfo: damageInfo, cardSource: cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(selectCard);
					}
					else
					{
						ExhaustCoroutine(selectCard);
						yield return null;
					}

					// avoid null references
					SelectCardDecision result = storedDecision.FirstOrDefault();
					// Nothing is added when the decision produced no card.
					if (result != null && result.SelectedCard != null)
					{
						storedResults.Add(result.SelectedCard);
					}
				}
			}
			else
			{
				// Single-character turn takers skip every filter, so activeOnly and
				// additionalCriteria have no effect here.
				storedResults.Add(tt.CharacterCard);
			}

		    // Yields once so the routine runs as a coroutine even when no decision was needed.
		    yield return null;
	    }

	    /// <summary>
	    /// Fast mode is a stack, so nested callers can set it and restore the outer value by
	    /// popping.
	    /// </summary>
	    public void PushFastCoroutines(bool value)
	    {
		    ForceFastCoroutines.Push(value);
			Log.Debug(LogName.Coroutine, "FastCoroutines value is now: " + PeekFastCoroutines());
	    }

	    /// <summary>
	    /// Every push must be paired with a pop; popping an empty stack throws.
	    /// </summary>
	    public void PopFastCoroutines()
	    {
		    ForceFastCoroutines.Pop();
			Log.Debug(LogName.Coroutine, "FastCoroutines value is now: " + PeekFastCoroutines());
	    }

	    /// <summary>
	    /// An empty stack reads as false, so Peek is only called when a value exists.
	    /// </summary>
	    public bool PeekFastCoroutines()
	    {
		    return IsFastCoroutinesSet() && ForceFastCoroutines.Peek();
	    }

	    /// <summary>
	    /// True while any caller has pushed a value.
	    /// </summary>
	    public bool IsFastCoroutinesSet()
	    {
		    return ForceFastCoroutines.Count() > 0;
	    }

	    /// <summary>
	    /// Logged so a trace shows when pretend mode was switched.
	    /// </summary>
	    public void SetPretendMode(bool value)
	    {
		    Log.Debug(LogName.SetUp, "Setting PretendMode to "+value+".");
		    PretendMode = value;
	    }

	    /// <summary>
	    /// Each selected card gets its own function choice, offered to that card's decision maker.
	    /// </summary>
	    public IEnumerator SelectCardsAndPerformFunction(HeroTurnTakerController decisionMaker, LinqCardCriteria criteria, Func<Card, IEnumerable<Function>> functionsBasedOnCard, bool optional, CardSource cardSource)
	    {
		    // set up the card selection
		    SelectCardsDecision cardsDecision = new SelectCardsDecision(this, decisionMaker, criteria.Criteria, SelectionType.SelectFunction, null, false, null, true, true, false, null, null, null, null, cardSource);

		    // this is the bit that defines the functions that are based on the card
		    var selectCardAndDoAction = new Func<SelectCardDecision, IEnumerator>((SelectCardDecision d) =>
			    {
				    // avoid null error
				    if (d.SelectedCard != null)
				    {
						// get a decision for the function assigned to the selected card
						SelectFunctionDecision sfd = new SelectFunctionDecision
						    (
							    this,
							    FindCardController(d.SelectedCard).DecisionMaker,
							    functionsBasedOnCard(d.SelectedCard),
							    optional,
							    associatedCards: new Card[] { d.SelectedCard },
							    cardSource: cardSource
						    );

					    // In the Unity path the coroutine is returned for the caller to run;
					    // otherwise it is run now and an empty routine is returned.
					    var selectFunction = SelectAndPerformFunction(sfd);
						if (UseUnityCoroutines)
					    {
						    // Returning it lets the outer runner start it as a coroutine.
						    return selectFunction;
					    }
					    else
					    {
						    // Run to the end here, so the empty routine returned next has nothing
						    // left to do.
						    ExhaustCoroutine(selectFunction);
						    return DoNothing();
					    }
				    }

				    // the decision to select was empty, so do nothing
				    return DoNothing();
			    });

		    // get the routine
		    IEnumerator filterCardsRoutine = SelectCardsAndDoAction(cardsDecision, selectCardAndDoAction, null, null, cardSource);

		    // run the routine
		    if (UseUnityCoroutines)
		    {
			    // Runs the whole select-then-act loop.
			    yield return StartCoroutine(filterCardsRoutine);
		    }
		    else
		    {
			    ExhaustCoroutine(filterCardsRoutine);
			    yield return null;
		    }
	    }

	    // a version of the card property journal that allows you to search without requiring a value for the boolean
	    public bool? GetCardPropertyJournalEntryBoolean(Card card, string key)
	    {
		    // Null means no value was recorded for this card and key.
		    return Game.Journal.GetCardPropertiesBoolean(card, key);
	    }

	    // shortcut method because we can't overload a method that has optional parameters
		public int? GetCardPropertyJournalEntryInteger(Card card, string key)
		{
			// Null means no integer was recorded for this card and key.
			return Game.Journal.GetCardPropertiesInteger(card, key);
		}

		// shortcut method because we can't overload a method that has optional parameters
		public Card GetCardPropertyJournalEntryCard(Card card, string key)
		{
			// Returns the recorded card for this card and key.
			return Game.Journal.GetCardPropertiesCard(card, key);
		}

		public TurnTaker GetCardPropertyJournalEntryTurnTaker(Card card, string key)
	    {
		    // Returns the recorded turn taker for this card and key.
		    return Game.Journal.GetCardPropertiesTurnTaker(card, key);
	    }

		public IEnumerable<string> GetCardPropertyJournalEntryStringList(Card card, string key)
		{
			// Returns the recorded string list for this card and key.
			return Game.Journal.GetCardPropertiesStringList(card, key);
		}

		public void AddCardPropertyJournalEntry(Card card, string key, bool? boolValue = null)
		{
			// A null value is passed on to the journal as it is.
			Game.Journal.RecordCardProperties(card, key, boolValue);
		}

		public void AddCardPropertyJournalEntry(Card card, string key, IEnumerable<string> list)
		{
			// Records a string list against the card and key.
			Game.Journal.RecordCardProperties(card, key, list);
		}

		public void AddCardPropertyJournalEntry(Card card, string key, Card cardValue)
		{
			// Records a card against the card and key.
			Game.Journal.RecordCardProperties(card, key, cardValue);
		}

		public void AddCardPropertyJournalEntry(Card card, string key, TurnTaker tt)
		{
			// Records a turn taker against the card and key.
			Game.Journal.RecordCardProperties(card, key, tt);
		}

	    /// <summary>
	    /// Carries every detail of the finished play over, including the play itself, so responders
	    /// can inspect it.
	    /// </summary>
	    public IEnumerator CompletedCardPlay(PlayCardAction play)
	    {
		    CompletedCardPlayAction action = null;
		    // The source of the original play is kept as the source of the completion.
		    if (play.CardSource != null)
		    {
			    action = new CompletedCardPlayAction(play.CardSource, play.CardToPlay, play.IsPutIntoPlay, play.TurnTakerController, play.Origin, play, play.FromBottom);
		    }
		    else
		    {
			    action = new CompletedCardPlayAction(this, play.CardToPlay, play.IsPutIntoPlay, play.TurnTakerController, play.Origin, play, play.FromBottom);
		    }
            // The completion runs as its own action after the play.
            var doAction = this.DoAction(action);
	        if (UseUnityCoroutines)
	        {
		        yield return StartCoroutine(doAction);
	        }
	        else
	        {
				ExhaustCoroutine(doAction);
				yield return null;
	        }
	    }

		// starts a replace turntaker coroutine
	    public IEnumerator ReplaceTurnTaker(TurnTaker currentTurnTaker, string newTurnTakerIdentifier, string newPromoIdentifier, List<ReplaceTurnTakerAction> storedResults, CardSource cardSource)
	    {
		    // build the action
		    ReplaceTurnTakerAction action = null;
		    // The branch order is reversed here, but it follows the same rule: the card source is
		    // credited when present.
		    if (cardSource == null)
		    {
			    action = new ReplaceTurnTakerAction(this, currentTurnTaker, newTurnTakerIdentifier, newPromoIdentifier);
		    }
		    else
		    {
			    action = new ReplaceTurnTakerAction(cardSource, currentTurnTaker, newTurnTakerIdentifier, newPromoIdentifier);
		    }

		    // store the results
		    if (storedResults != null)
		    {
			    // Stored before running so callers can read the outcome.
			    storedResults.Add(action);
		    }

		    // do the action
		    var doAction = DoAction(action);
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(doAction);
		    }
		    else
		    {
				ExhaustCoroutine(doAction);
				yield return null;
		    }

	    }

	    // adds a turntaker controller for the supplied one
	    // useful for when we add/remove/replace turntakers
	    public TurnTakerController AddTurnTakerController(TurnTaker turnTaker, int? index = null)
	    {
		    // A new controller is created each call, with no check for one that already exists for
		    // this turn taker.
		    TurnTakerController controller = TurnTakerControllerFactory.CreateInstance(turnTaker, this);
		    // A negative or missing index appends; an index past the end makes Insert throw.
		    if (index.HasValue && index.Value >= 0)
		    {
			    _turnTakerControllers.Insert(index.Value, controller);
		    }
		    else
		    {
			    // Appended at the end when no valid index is given.
			    _turnTakerControllers.Add(controller);
		    }

		    return controller;
	    }

	    // removes a turntaker controller
	    public void RemoveTurnTakerController(TurnTaker turnTaker)
	    {
		    // get the turntaker controller
		    TurnTakerController ttc = FindTurnTakerController(turnTaker);

		    // remove the turntakercontroller if it exists
		    if (ttc != null && _turnTakerControllers.Contains(ttc))
		    {
			    // Does nothing if no controller is found.
			    _turnTakerControllers.Remove(ttc);
		    }
	    }

	    /// <summary>
	    /// Moves every card of the turn taker not already out of the game into its out-of-game area
	    /// in one bulk move.
	    /// </summary>
	    public IEnumerator RemoveAllCardsFromGame(TurnTakerController ttc, TurnTakerController responsibleTurnTaker, bool performBeforeDestroyActions)
	    {
			// get all non-out-of-game cards in a given turn taker
			IEnumerable<Card> cards = from c in ttc.TurnTaker.GetAllCards()
				where !c.IsOutOfGame
				select c;

		    // The move is credited to the responsible turn taker; the flag decides whether
		    // before-destroy actions run.
		    IEnumerator bulkMove = BulkMoveCards
		    (
			    ttc,
			    cards,
			    ttc.TurnTaker.OutOfGame,
			    false,
			    performBeforeDestroyActions,
			    responsibleTurnTaker.TurnTaker
		    );

		    // Runs the bulk move, then yields.
		    if (UseUnityCoroutines)
		    {
			    yield return StartCoroutine(bulkMove);
		    }
		    else
		    {
			    ExhaustCoroutine(bulkMove);
			    yield return null;
		    }
	    }

    }
}
