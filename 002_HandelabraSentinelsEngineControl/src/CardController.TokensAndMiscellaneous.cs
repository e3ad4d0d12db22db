/*
 * Helpers shared by every card controller for token pools, reveals, damage redirection, keeping
 * cards as targets and journal counts for the current turn. Most routines build an engine
 * coroutine and run it one of two ways. Under Unity it is started and awaited; otherwise
 * ExhaustCoroutine runs it to completion before a single null is yielded. Results pass back
 * through caller-supplied lists, which the Did/Get helpers read afterwards. Several helpers
 * register triggers that share state with later actions through a per-turn card property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        /// <summary>
        /// Lets the decision maker remove any count of tokens from 0 up to the pool's current
        /// value. With 3 tokens the choices are 0, 1, 2 or 3. An empty pool only sends a message
        /// and records nothing in storedResults.
        /// </summary>
        protected IEnumerator RemoveAnyNumberOfTokensFromTokenPool(TokenPool pool, List<int?> storedResults)
        {
            if (pool.CurrentValue > 0)
            {
                var number = new List<SelectNumberDecision>();

                //Ask user how many tokens to remove
                IEnumerator routine = SelectNumber(DecisionMaker, SelectionType.RemoveTokens, 0, pool.CurrentValue, false, false, null, number);
                // Same dual execution as elsewhere: Unity awaits the started coroutine, while the
                // non-Unity path runs it fully, then yields once so the caller still sees a step.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }

                // An empty list means no decision was produced, and then nothing is removed or
                // stored.
                SelectNumberDecision numberDecision = number.FirstOrDefault();
                if (numberDecision != null)
                {
                    // Removal happens only when a number was picked; it is recorded when storedResults is given.
                    // Picking 0 still records 0 and removes nothing.
                    if (numberDecision.SelectedNumber != null)
                    {
                        //Store those tokens
                        int result = numberDecision.SelectedNumber.Value;
                        // The chosen number is stored before removal starts, so it reflects the
                        // choice rather than the count the pool action actually took.
                        if (storedResults != null)
                        {
                            storedResults.Add(result);
                        }

                        //Remove the right amount of tokens
                        routine = this.RemoveTokensFromPool(pool, result);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                    }
                }
            }
            else
            {
                IEnumerator routine = this.SendMessage("There are no tokens in " + pool.Name + " to remove.", priority: Priority.High);
                //Inform user there are no tokens to remove
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Offers two labelled options, add or remove the same amount, and runs whichever one is
        /// picked. With optional true the decision maker may choose neither.
        /// </summary>
        protected IEnumerator AddOrRemoveTokens(TokenPool pool, int amount, bool optional = true)
        {
            List<Function> functions = new List<Function>();
            // Singular or plural wording for labels, e.g. amount 1 gives "Add 1 token to <pool>"
            // and amount 2 gives "Remove 2 tokens from <pool>".
            string tokenSnippet = amount == 1 ? "token" : "tokens";
            functions.Add(new Function(DecisionMaker, "Add " + amount + " " + tokenSnippet + " to " + pool.Name, SelectionType.AddTokens, () => AddTokensToPool(pool, amount)));
            functions.Add(new Function(DecisionMaker, "Remove " + amount + " " + tokenSnippet + " from " + pool.Name, SelectionType.RemoveTokens, () => RemoveTokensFromPool(pool, amount)));
            IEnumerator routine = SelectAndPerformFunction(DecisionMaker, functions, optional);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        /// <summary>
        /// Reads only the first stored removal action. With no minExpected, any removal above zero
        /// counts. With minExpected 2 and 1 token actually removed it returns false. An empty list
        /// returns false.
        /// </summary>
        protected bool DidRemoveTokens(List<RemoveTokensFromPoolAction> storedResults, int? minExpected = null)
        {
            RemoveTokensFromPoolAction removeTokensAction = storedResults.FirstOrDefault();
            if (removeTokensAction != null)
            {
                if (minExpected.HasValue)
                {
                    return removeTokensAction.NumberOfTokensActuallyRemoved >= minExpected.Value;
                }
                else
                {
                    return removeTokensAction.NumberOfTokensActuallyRemoved > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the actual removed count of the first stored action, or 0 when the list is
        /// empty.
        /// </summary>
        protected int GetNumberOfTokensRemoved(List<RemoveTokensFromPoolAction> storedResults)
        {
            RemoveTokensFromPoolAction removeTokensAction = storedResults.FirstOrDefault();
            if (removeTokensAction != null)
            {
                return removeTokensAction.NumberOfTokensActuallyRemoved;
            }
            return 0;
        }

        /// <summary>
        /// Lets every qualifying hero player choose and use a power. Each selected hero's own
        /// controller makes the power choice.
        /// </summary>
        protected IEnumerator EachPlayerUsesAPower(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria heroCriteria = null, int? requiredDecisions = 0)
        {
            IEnumerator routine;

            // Without criteria every turn taker passes this part, with the description "active
            // heroes".
            if (heroCriteria == null)
            {
                heroCriteria = new LinqTurnTakerCriteria((TurnTaker h) => true, "active heroes");
            }

            // Caller criteria are narrowed to heroes that are neither incapacitated nor out of the
            // game, so a caller need not repeat that check.
            LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt), heroCriteria.Description);

            routine = SelectTurnTakersAndDoAction(null, criteria, SelectionType.UsePower, (TurnTaker tt) => SelectAndUsePower(GameController.FindHeroTurnTakerController(tt.ToHero())), requiredDecisions: requiredDecisions);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        protected IEnumerator ShuffleCardIntoLocation(HeroTurnTakerController decisionMaker, Card card, Location location, bool optional, bool toBottom = false)
        {
            IEnumerator routine = this.GameController.ShuffleCardIntoLocation(decisionMaker, card, location, optional, toBottom, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        /// <summary>
        /// Returns the first stored card only while its location is still a revealed zone. It gives
        /// null for a null or empty list or once the card has moved elsewhere.
        /// </summary>
        public Card GetRevealedCard(List<Card> storedResults)
        {
            if (storedResults != null && storedResults.Count() > 0)
            {
                Card revealedCard = storedResults.First();
                if (revealedCard.Location.IsRevealed)
                {
                    return revealedCard;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses only the first reveal action. When that action has no revealed cards,
        /// includingPreviouslyRevealed falls back to its first card already taken out of the
        /// revealed zone.
        /// </summary>
        public Card GetRevealedCard(List<RevealCardsAction> storedResults, bool includingPreviouslyRevealed)
        {
            RevealCardsAction revealAction = storedResults.FirstOrDefault();
            if (revealAction != null)
            {
                Card revealedCard = revealAction.RevealedCards.FirstOrDefault();
                if (revealedCard == null && includingPreviouslyRevealed)
                {
                    revealedCard = revealAction.RemovedFromRevealedCards.FirstOrDefault();
                }
                return revealedCard;
            }
            return null;
        }

        /// <summary>
        /// Concatenates cards from every action in order, appending each action's removed cards
        /// right after its revealed ones when includeRemoved is set. A null list gives null, but an
        /// empty list gives an empty result.
        /// </summary>
        public List<Card> GetRevealedCards(List<RevealCardsAction> storedResults, bool includeRemoved = false)
        {
            if (storedResults != null)
            {
                List<Card> results = new List<Card>();
                foreach (RevealCardsAction action in storedResults)
                {
                    results.AddRange(action.RevealedCards);
                    if (includeRemoved)
                    {
                        results.AddRange(action.RemovedFromRevealedCards);
                    }
                }
                return results;
            }
            return null;
        }

        /// <summary>
        /// Picks the first action whose HeroCharacterCard is set and returns that, or null when
        /// none is.
        /// </summary>
        public CardController GetUnincapacitatedHero(List<UnincapacitateHeroAction> list)
        {
            return list
                .Where(a => a.HeroCharacterCard != null)
                .Select(a => a.HeroCharacterCard)
                .FirstOrDefault();
        }

        /// <summary>
        /// Registers one callback for the three ways a card can leave play here: destruction, being
        /// moved out of play and being flipped face down. The lambdas adapt each typed action to
        /// the shared GameAction parameter.
        /// </summary>
        public void AddBeforeLeavesPlayActions(Func<GameAction, IEnumerator> action)
        {
            Func<MoveCardAction, IEnumerator> moveAction = (a) => action(a);
            Func<FlipCardAction, IEnumerator> flipAction = (a) => action(a);

            AddBeforeDestroyAction(action);
            AddBeforeRemovedFromPlayAction(moveAction);
            AddBeforeFlippedFaceDownAction(flipAction);
        }

        /// <summary>
        /// Counts plays this turn by the controller's turn taker. Cards merely put into play are
        /// excluded.
        /// </summary>
        protected int GetNumberOfCardsPlayedThisTurn(TurnTakerController ttc)
        {
            return Journal.PlayCardEntriesThisTurn().Where(p => (!p.IsPutIntoPlay) && p.ResponsibleTurnTaker == ttc.TurnTaker).Count();
        }

        protected int GetNumberOfPowersUsedThisTurn(HeroTurnTakerController httc)
        {
            return Journal.UsePowerEntriesThisTurn().Where(p => p.PowerUser == httc.HeroTurnTaker).Count();
        }

        /// <summary>
        /// The first value for a key wins. A duplicate key only logs a warning and leaves the
        /// stored value unchanged. The passed value is returned either way, so on a duplicate the
        /// return may differ from what is stored.
        /// </summary>
        protected object AddTemporaryVariable(string key, object value)
        {
            if (!_temporaryVariables.ContainsKey(key))
            {
                _temporaryVariables.Add(key, value);
            }
            else 
            {
                Log.Warning("Temporary Variables already contained a value for key: " + key);
            }

            return value;
        }

        /// <summary>
        /// False for an empty list; otherwise the first stored answer.
        /// </summary>
        protected bool IsTrue(List<bool> storedResults)
        {
            return storedResults.Count() > 0 && storedResults.First();
        }

        /// <summary>
        /// Runs numberOfDecks separate single-deck selections that all append to the same
        /// storedResults, so that list must not be null.
        /// </summary>
        protected IEnumerator SelectDecks(HeroTurnTakerController decisionMaker, int numberOfDecks, SelectionType selectionType, Func<Location, bool> deckCriteria, List<SelectLocationDecision> storedResults, bool optional = false)
        {
            // Excludes any deck already chosen by a completed decision in storedResults, including
            // ones stored before this call. Choosing 2 decks therefore never yields the same deck
            // twice.
            Func<Location, bool> fullCritera = ((Location l) => deckCriteria(l) && !storedResults.Where(sl => sl.Completed).Select(sl => sl.SelectedLocation.Location).Contains(l));
            for (int i = 0; i < numberOfDecks; i++)
            {
                IEnumerator routine = SelectADeck(decisionMaker, selectionType, fullCritera, storedResults, optional);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// A null card is never equipment; otherwise the keyword check goes through the game
        /// controller.
        /// </summary>
        protected bool IsEquipment(Card card)
        {
            return card != null && GameController.DoesCardContainKeyword(card, "equipment");
        }

        protected bool IsMagmaCrystal(Card card)
        {
            return card != null && GameController.DoesCardContainKeyword(card, "magma crystal");
        }
    
        /// <summary>
        /// Villain status is decided by asking the card controllers, with this card as the source,
        /// so effects that change it are honoured. A null card or turn taker gives false.
        /// </summary>
        protected bool IsVillain(Card card)
        {
            return card != null && GameController.AskCardControllersIfIsVillain(card, GetCardSource());
        }

        public bool IsVillain(TurnTaker tt)
        {
            return tt != null && GameController.AskCardControllersIfIsVillain(tt, GetCardSource());
        }

        /// <summary>
        /// Runs in three phases. First the top card of each active hero with a non-empty deck is
        /// revealed. Then each of those heroes chooses yes to discard it or no to put it back on
        /// the deck. Finally anything left in their revealed zones is cleaned up back into their
        /// decks.
        /// </summary>
        protected IEnumerator EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt()
        {
            List<Card> revealedCards = new List<Card>();

            List<HeroTurnTakerController> heroesRevealed = new List<HeroTurnTakerController>();
            // Heroes with empty decks are skipped, so they are never asked in the next phase.
            foreach (HeroTurnTakerController hero in FindActiveHeroTurnTakerControllers().Where(h => h.TurnTaker.Deck.Cards.Count() > 0))
            {
                heroesRevealed.Add(hero);

                IEnumerator routine = RevealCards(hero.TurnTaker.Deck, 1, revealedCards, false, RevealedCardDisplay.None);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }

            // Re-checks incapacitation, so a hero knocked out during the reveals gets no question
            // and no cleanup.
            Func<HeroTurnTakerController, bool> heroes = (HeroTurnTakerController hero) => !hero.HeroTurnTaker.IsIncapacitatedOrOutOfGame && heroesRevealed.Any((HeroTurnTakerController h) => h == hero);
            // Both the question and the responses read the revealed zone's top card at the time
            // they run, not the card captured during the reveal.
            Func<HeroTurnTakerController, YesNoDecision> makeQuestion = hero => new YesNoCardDecision(GameController, hero, SelectionType.DiscardFromDeck, hero.TurnTaker.Revealed.TopCard, null, null, GetCardSource());
            Func<HeroTurnTakerController, YesNoDecision, IEnumerator> discardResponse = (hero, d) => DiscardCard(hero, hero.TurnTaker.Revealed.TopCard, new IDecision[] { d });
            Func<HeroTurnTakerController, YesNoDecision, IEnumerator> returnToDeckResponse = (hero, d) => MoveCard(hero.TurnTaker.Revealed.TopCard, hero.TurnTaker.Deck, false, false, false, true, false, new IDecision[] { d });


            IEnumerator routine2 = GameController.YesNoDoAction_ManyPlayers(heroes, makeQuestion, discardResponse, returnToDeckResponse, null, new SelectionType?(SelectionType.RevealCardsFromDeck), GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine2);
            }
            else
            {
                GameController.ExhaustCoroutine(routine2);
                yield return null;
            }

            // Cleanup uses the same filter as the questions and returns leftover revealed cards to
            // each hero's own deck.
            foreach (HeroTurnTakerController heroController in FindActiveHeroTurnTakerControllers().Where(heroes))
            {
                List<Location> revealedLocations = new List<Location>();
                revealedLocations.Add(heroController.TurnTaker.Revealed);                
                routine2 = this.CleanupCardsAtLocations(revealedLocations, heroController.TurnTaker.Deck);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine2);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine2);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// True only when a hero turn taker was selected and now has no cards in hand. A non-hero
        /// or no selection gives false.
        /// </summary>
        protected bool DidDiscardHand(List<SelectTurnTakerDecision> list)
        {
            TurnTaker tt = GetSelectedTurnTaker(list);
            return (tt != null && tt.IsHero && !tt.ToHero().HasCardsInHand);
        }

        protected IEnumerator SelectCardsAndPerformFunction(HeroTurnTakerController decisionMaker, LinqCardCriteria criteria, Func<Card, IEnumerable<Function>> functionsBasedOnCard, bool optional)
        {
            IEnumerator routine = this.GameController.SelectCardsAndPerformFunction(decisionMaker, criteria, functionsBasedOnCard, optional, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        /// <summary>
        /// Builds two triggers that share the per-turn flag named by firstTimeKey and returns them
        /// for the caller to keep. The Before trigger redirects the first qualifying damage above
        /// zero this turn. The After trigger marks the flag when that first damage was not
        /// redirectable but was dealt, so a later hit this turn is not treated as the first.
        /// </summary>
        protected IEnumerable<ITrigger> AddFirstTimePerTurnRedirectTrigger(Func<DealDamageAction, bool> damageCriteria, string firstTimeKey, TargetType targetType, Func<Card, bool> newTargetCriteria, int ranking = 1, bool optional = false)
        {
            List<ITrigger> middlewares = new List<ITrigger>();
            middlewares.Add(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.CanDealDamage && damageCriteria(dd) && dd.Amount > 0 && !this.HasBeenSetToTrueThisTurn(firstTimeKey), (DealDamageAction dd) => {
                // The flag is set before the redirect runs, so damage dealt during the redirect
                // does not trigger it again.
                SetCardPropertyToTrueIfRealAction(firstTimeKey);
                return this.RedirectDamage(dd, targetType, newTargetCriteria, ranking, optional);
            }, TriggerType.RedirectDamage, TriggerTiming.Before));
            middlewares.Add(this.AddTrigger<DealDamageAction>((DealDamageAction dd) => damageCriteria(dd) && !this.HasBeenSetToTrueThisTurn(firstTimeKey) && dd.Amount > 0 && !dd.IsRedirectable && dd.DidDealDamage, (DealDamageAction dd) => {
                SetCardPropertyToTrueIfRealAction(firstTimeKey);
                return DoNothing();
            }, TriggerType.Hidden, TriggerTiming.After));
            return middlewares;
        }

        /// <summary>
        /// Chooses a new target by the requested strategy, then redirects dd to the first card
        /// found. The damage action is passed to the search so it can be taken into account.
        /// </summary>
        protected IEnumerator RedirectDamage(DealDamageAction dd, TargetType toWhom, Func<Card, bool> newTargetCriteria, int ranking = 1, bool optional = false)
        {
            IEnumerator routine = null;
            List<Card> storedResults = new List<Card>();
            if (toWhom == TargetType.HighestHP)
            {
                routine = this.FindTargetWithHighestHitPoints(ranking, newTargetCriteria, storedResults, new DealDamageAction[] { dd }, optional: optional);
            }
            else if (toWhom == TargetType.LowestHP)
            {
                routine = this.FindTargetWithLowestHitPoints(ranking, newTargetCriteria, storedResults, new DealDamageAction[] { dd }, optional: optional);
            }
            else if (toWhom == TargetType.MostCardsInPlay)
            {
                // This strategy only considers hero targets, ranked by cards in play, and asks for
                // one result.
                routine = this.FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.DealDamage, ranking, 1, new LinqCardCriteria(newTargetCriteria), null, dd, false, optional);
            }
            else if (toWhom == TargetType.SelectTarget)
            {
                // This path selects and redirects on its own and leaves storedResults empty, so
                // the second redirect below does not run.
                routine = this.SelectTargetAndRedirectDamage(dd, newTargetCriteria, optional);
            }
            else if (toWhom == TargetType.All)
            {
                // All has no single target, so nothing is searched and no redirect happens.
                Log.Warning("TargetType.All is not supported by CardController Helper RedirectDamage(TargetType).");
            }

            if (routine != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }

            // When no target was found, for example with no card meeting the criteria, the damage
            // is left unchanged.
            Card firstCardSelected = storedResults.FirstOrDefault();
            if (firstCardSelected != null)
            {
                routine = this.RedirectDamage(dd, firstCardSelected, optional);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Keeps matching cards as targets. Removal of target status caused by another card's
        /// source is cancelled, and the card's maximum HP is then set to maxHP. Actions sourced
        /// from this controller, or with no source, are left alone.
        /// </summary>
        protected void AddMaintainTargetTriggers(Func<Card, bool> cardCriteria, int maxHP)
        {
            this.AddTrigger(
                (RemoveTargetAction r) => r.CardSource != null && r.CardSource.CardController != this && cardCriteria(r.CardToRemoveTarget),
                (RemoveTargetAction a) => AdjustTargetnessResponse(a, cardCriteria, maxHP),
                TriggerType.CancelAction,
                TriggerTiming.Before);

            this.AddTrigger(
                (BulkRemoveTargetsAction r) => r.CardSource != null && r.CardSource.CardController != this && r.CardsToRemoveTargets.Where(c => cardCriteria(c)).Count() > 0,
                (BulkRemoveTargetsAction a) => AdjustTargetnessResponse(a, cardCriteria, maxHP),
                TriggerType.CancelAction,
                TriggerTiming.Before);
        }

        /// <summary>
        /// A single removal is cancelled together with its follow-up decisions before the HP is
        /// set. A bulk removal keeps going for other cards, and only the matching cards are taken
        /// out of it and given maxHP.
        /// </summary>
        private IEnumerator AdjustTargetnessResponse(GameAction a, Func<Card, bool> cardCriteria, int maxHP)
        {
            if (a is RemoveTargetAction)
            {
                RemoveTargetAction remove = a as RemoveTargetAction;
                IEnumerator routine = this.CancelAction(remove, cancelFutureRelatedDecisions: true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }

                remove.CardToRemoveTarget.SetMaximumHP(maxHP, false);
            }
            else if (a is BulkRemoveTargetsAction)
            {
                (a as BulkRemoveTargetsAction).RemoveCardsFromBulkProcess(cardCriteria).ForEach(c => c.SetMaximumHP(maxHP, false));
            }

            yield break;
        }

        protected IEnumerator RemoveAllCardsFromGame(TurnTakerController ttc, TurnTakerController responsibleTurnTaker, bool performBeforeDestroyActions = true)
        {
            IEnumerator routine = GameController.RemoveAllCardsFromGame(ttc, responsibleTurnTaker, performBeforeDestroyActions);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        /// <summary>
        /// Hands the predicate to the game controller, which removes every trigger it matches.
        /// </summary>
        public void RemoveTriggersWhere(Func<ITrigger, bool> triggerCriteria)
        {
            GameController.RemoveTriggers(triggerCriteria);
        }

        protected IEnumerator ReplaceTurnTaker(TurnTaker turnTakerToReplace, string replacementTurnTakerIdentifier, string promoIdentifier = null, List<ReplaceTurnTakerAction> storedResults = null)
        {
            IEnumerator routine = GameController.ReplaceTurnTaker(turnTakerToReplace, replacementTurnTakerIdentifier, promoIdentifier, storedResults, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        protected IEnumerator SkipToTurnPhase(TurnPhase turnPhase, bool isEphemeral = false, bool goImmediatelyToPhase = false)
        {
            IEnumerator routine = GameController.SkipToTurnPhase(turnPhase, isEphemeral, goImmediatelyToPhase, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
        }

        /// <summary>
        /// True when matching cards have left play more than numberOfTimes times this turn. The
        /// default 0 means at least once, and 1 requires at least two.
        /// </summary>
        protected bool HasLeftPlayThisTurn(Func<Card, bool> criteria, int numberOfTimes = 0)
        {
            return Journal.CardLeavesPlayEntriesThisTurn().Where(e => criteria(e.Card)).Count() > numberOfTimes;
        }
    }
}
