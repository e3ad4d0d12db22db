/*
 * Adds helpers to CardController that read outcomes from decision and action lists, and thin
 * wrappers that hand game operations to GameController. Each coroutine wrapper builds the engine's
 * IEnumerator and then either yields it through GameController.StartCoroutine when
 * UseUnityCoroutines is set, or runs it to the end with ExhaustCoroutine, usually followed by
 * yield return null. The counting and reading helpers filter lists that callers filled through a
 * storedResults parameter, so they give meaningful answers only after the matching coroutine has
 * run. Journal queries look only at entries recorded this turn, and most wrappers pass
 * GetCardSource() so the engine ties the operation to this card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {
        /// <summary>
        /// Flattens every multi-card decision into its single-card picks and keeps only picks that
        /// were completed and actually hold a card, so skipped or declined picks add nothing. For
        /// example, decisions with picks {A, skipped} and {B} yield A then B.
        /// </summary>
        protected IEnumerable<Card> GetSelectedCards(IEnumerable<SelectCardsDecision> selectCardsDecisions)
        {
            return from dec in (from scd in selectCardsDecisions from d in scd.SelectCardDecisions where d.Completed 
                                && d.SelectedCard != null select d) 
                   select dec.SelectedCard;
        }

        protected DamageType? GetSelectedDamageType(IEnumerable<SelectDamageTypeDecision> decisions)
        {
            // Takes the first decision that both completed and carries a damage type; null is
            // returned when no decision qualifies, including on an empty list.
            var selectedDecision = decisions.Where(d => d.Completed && d.SelectedDamageType != null).FirstOrDefault();
            if (selectedDecision != null)
            {
                return selectedDecision.SelectedDamageType;
            }
            return null;
        }

        /// <summary>
        /// Reads the first decision without checking Completed, so the result can be null either
        /// because the list is empty or because that first decision selected nothing.
        /// </summary>
        protected Card GetSelectedCard(IEnumerable<SelectCardDecision> selectCardDecision)
        {
            if (selectCardDecision.FirstOrDefault() != null)
            {
                return selectCardDecision.FirstOrDefault().SelectedCard;
            }
            return null;
        }

        /// <summary>
        /// Unlike GetSelectedCard this reads the last decision in the list, returning its function
        /// or null when the list is empty.
        /// </summary>
        protected Function GetSelectedFunction(IEnumerable<SelectFunctionDecision> selectFunctionDecision)
        {
            if (selectFunctionDecision.LastOrDefault() != null)
            {
                return selectFunctionDecision.LastOrDefault().SelectedFunction;
            }
            return null;
        }

        protected IEnumerator EachPlayerMayMoveACardFromTheirTrashToTheTopOfTheirDeck(LinqCardCriteria cardCriteria)
        {
            // Each player moves between 0 and 1 cards that match cardCriteria from their trash
            // into their deck; the minimum of 0 is what lets a player move nothing.
            IEnumerator routine = EachPlayerMovesCards(0, 1, SelectionType.MoveCardOnDeck, cardCriteria, htt => htt.Trash, htt => new List<MoveCardDestination>() { new MoveCardDestination(htt.Deck) }, null, 0);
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

        protected IEnumerator SelectHeroesToSelectCardsFromLocationsAndMoveThem(HeroTurnTakerController hero, LinqTurnTakerCriteria heroCriteria, Func<HeroTurnTaker, Location> sourceLocationBasedOnHero, Func<HeroTurnTaker, IEnumerable<MoveCardDestination>> destinationsBasedOnHero, int numberOfCards, LinqCardCriteria cardCriteria, string messageOnFailure = null)
        {
            // Default pool is every hero that is neither incapacitated nor out of the game;
            // without heroCriteria the source location is not checked for cards.
            LinqTurnTakerCriteria fullCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes");
            if (heroCriteria != null)
            {
                // With heroCriteria supplied, a hero also needs at least one card in its own
                // source location, so heroes with nothing to move are never offered.
                fullCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && sourceLocationBasedOnHero(tt.ToHero()).Cards.Count() > 0 && heroCriteria.Criteria(tt), heroCriteria.Description);
            }

            // When no turn taker qualifies, a high-priority message is shown instead and the
            // method stops before any decision is created.
            if (GameController.AllTurnTakers.Where(fullCriteria.Criteria).Count() == 0)
            {
                if (messageOnFailure == null)
                {
                    // A null messageOnFailure falls back to this generic text; a caller-supplied
                    // message is used unchanged.
                    messageOnFailure = "None of the active heroes can move any cards!";
                }
                IEnumerator messageRoutine = SendMessage(messageOnFailure, priority: Priority.High);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageRoutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageRoutine);
                    yield return null;
                }
                yield break;
            }

            // numberOfCards is passed to the turn-taker decision and twice more as the card counts
            // for SelectCardsFromLocationAndMoveThem. Each chosen hero's own source location and
            // destinations are computed separately from that hero.
            IEnumerator routine = GameController.SelectTurnTakersAndDoAction(new SelectTurnTakersDecision(GameController, hero, fullCriteria, SelectionType.MoveCard, numberOfCards, false, 0, allowAutoDecide: true, cardSource: GetCardSource()), (TurnTaker tt) => SelectCardsFromLocationAndMoveThem(GameController.FindHeroTurnTakerController(tt.ToHero()), sourceLocationBasedOnHero(tt.ToHero()), numberOfCards, numberOfCards, cardCriteria, destinationsBasedOnHero(tt.ToHero()), allowAutoDecide: true, isPutIntoPlay: false), cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// When the hand is empty, TakeRandom has nothing to return, so no discard happens and
        /// storedResults is left unchanged.
        /// </summary>
        public IEnumerator DiscardRandomCardFromHand(HeroTurnTakerController httc, List<Card> storedResults = null)
        {
            int max = httc.HeroTurnTaker.Hand.Cards.Count();
            // The random pick uses the game's own RNG object rather than a separate generator.
            var rndCard = httc.HeroTurnTaker.Hand.Cards.TakeRandom(max, GameController.Game.RNG);

            if(rndCard.Count() > 0)
            {
                IEnumerator coroutine = DiscardCard(httc, rndCard.First(), null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

                // The chosen card is appended only after the discard coroutine finishes, and the
                // discard's outcome is not checked before it is recorded.
                if (storedResults != null)
                {
                    storedResults.Add(rndCard.First());
                }
            }
        }

        protected IEnumerator EachPlayerSelectsFunction(Func<HeroTurnTakerController, bool> heroCriteria, Func<HeroTurnTakerController, IEnumerable<Function>> functions,
            int? requiredNumberOfHeroes = null, List<SelectFunctionDecision> storedResults = null, Func<HeroTurnTakerController, string> outputIfCannotChooseFunction = null, bool allowAutoDecideHeroes = true)
        {
            // The pre-check only runs when a message builder is given; otherwise heroes with no
            // usable function are still sent into the selection below.
            if (outputIfCannotChooseFunction != null)
            {
                foreach (HeroTurnTakerController httc in GameController.AllHeroControllers.Where(h => heroCriteria(h)))
                {
                    // A function without an OnlyDisplayIfTrue condition counts as always
                    // available, so a single such function suppresses the message. An empty
                    // function list passes All and fails Any, so the message is sent.
                    if (functions(httc).All(f => f.OnlyDisplayIfTrue != null))
                    {
                        // The message goes out only when every function has a condition and none
                        // of them evaluates to true.
                        if (!functions(httc).Any(f => f.OnlyDisplayIfTrue.Value == true))
                        {
                            //send a message explaining they can't do anything
                            IEnumerator displayMessage = SendMessage(outputIfCannotChooseFunction(httc));
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(displayMessage);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(displayMessage);
                                yield return null;
                            }
                        }
                    }
                }
            }

            // Only an explicit required count of 0 makes each hero's function choice optional; a
            // null or positive count keeps it mandatory.
            bool optional = false;
            if(requiredNumberOfHeroes.HasValue && requiredNumberOfHeroes.Value == 0)
            {
                optional = true;
            }

            // The pool is every hero turn taker passing heroCriteria, with no incapacitation check
            // here. Each chosen hero picks from its own function list, and its decision is added
            // to storedResults.
            IEnumerator routine = SelectTurnTakersAndDoAction(null, new LinqTurnTakerCriteria(tt => tt.IsHero && heroCriteria(FindHeroTurnTakerController(tt.ToHero())), "applicable heroes"), SelectionType.SelectFunction, (TurnTaker tt) => SelectAndPerformFunction(FindHeroTurnTakerController(tt.ToHero()), functions(FindHeroTurnTakerController(tt.ToHero())), optional, storedResults), requiredDecisions: requiredNumberOfHeroes, allowAutoDecide: allowAutoDecideHeroes);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }
        /// <summary>
        /// True when the list holds a decision made by exactly this controller, compared with ==,
        /// that ended with a function chosen; a declined optional choice returns false.
        /// </summary>
        protected bool DidSelectFunction(List<SelectFunctionDecision> list, HeroTurnTakerController httc)
        {
            return list.Any(d => d.HeroTurnTakerController == httc && d.SelectedFunction != null); ;
        }

        protected IEnumerable<HeroTurnTakerController> FindActiveHeroTurnTakerControllers()
        {
            // Excludes heroes whose turn taker is incapacitated or out of the game; the result is
            // evaluated lazily each time it is enumerated.
            return GameController.AllHeroControllers.Where(httc => !httc.HeroTurnTaker.IsIncapacitatedOrOutOfGame);
        }

        /// <summary>
        /// Counts only completed picks that hold a card, so skipped picks in an optional selection
        /// are not counted.
        /// </summary>
        protected int GetNumberOfCardsSelected(IEnumerable<SelectCardDecision> list)
        {
            return list.Where(d => d.Completed && d.SelectedCard != null).Count();
        }

        /// <summary>
        /// Each action is judged by DidDestroyCard, so an action that was attempted but did not
        /// destroy its card is not counted.
        /// </summary>
        protected int GetNumberOfCardsDestroyed(IEnumerable<DestroyCardAction> list)
        {
            return list.Where(d => DidDestroyCard(d)).Count();
        }

        /// <summary>
        /// The move, draw and discard counters each rely on the action's own success flag rather
        /// than on the list length.
        /// </summary>
        protected int GetNumberOfCardsMoved(IEnumerable<MoveCardAction> list)
        {
            return list.Where(m => m.WasCardMoved).Count();
        }

        protected int GetNumberOfCardsDrawn(IEnumerable<DrawCardAction> list)
        {
            return list.Where(d => d.DidDrawCard).Count();
        }

        protected int GetNumberOfCardsDiscarded(IEnumerable<DiscardCardAction> list)
        {
            return list.Where(d => d.WasCardDiscarded).Count();
        }

        protected int GetNumberOfCardsSelected(IEnumerable<SelectCardsDecision> list)
        {
            // Same rule as the single-decision overload, applied after flattening every multi-card
            // decision into its individual picks.
            return list.SelectMany(d => d.SelectCardDecisions).Where(d => d.Completed && d.SelectedCard != null).Count();
        }

        protected IEnumerator SelectTurnTakersAndDoAction(HeroTurnTakerController hero, LinqTurnTakerCriteria turnTakerCriteria,
            SelectionType selectionType, Func<TurnTaker, IEnumerator> actionWithTurnTaker, int? numberOfTurnTakers = null, bool optional = false,
            int? requiredDecisions = null, List<SelectTurnTakerDecision> storedResults = null, bool allowAutoDecide = false, Func<string> extraInfo = null, IEnumerable<DealDamageAction> dealDamageInfo = null, IEnumerable<Card> associatedCards = null)
        {
            // Arguments are forwarded in the engine's order, which places dealDamageInfo before
            // extraInfo, unlike this method's parameter list.
            IEnumerator routine = GameController.SelectTurnTakersAndDoAction(hero, turnTakerCriteria, selectionType, actionWithTurnTaker, numberOfTurnTakers, optional, requiredDecisions, storedResults, allowAutoDecide, dealDamageInfo, extraInfo, associatedCards, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(routine);
            }
            else
            {
                GameController.ExhaustCoroutine(routine);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Applies to every card passing cardCriteria, with each card's value computed by maxHP.
        /// </summary>
        protected IEnumerator MakeTargettable(HeroTurnTakerController decider, Func<Card, bool> cardCriteria, Func<Card, int> maxHP)
        {
            IEnumerator makeTargettable = GameController.MakeTargettable(decider, cardCriteria, maxHP, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(makeTargettable);
            }
            else
            {
                GameController.ExhaustCoroutine(makeTargettable);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator MakeTargettable(Card card, int maxHP)
        {
            // The single maxHP value is passed in both of the engine's hit-point argument
            // positions.
            IEnumerator makeTargettable = GameController.MakeTargettable(card, maxHP, maxHP, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(makeTargettable);
            }
            else
            {
                GameController.ExhaustCoroutine(makeTargettable);
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Card selection is done entirely by cardCriteria, and the engine call receives this card
        /// as its source.
        /// </summary>
        protected IEnumerator RemoveTargets(Func<Card, bool> cardCriteria)
        {
            IEnumerator removeTargets = GameController.RemoveTargets(cardCriteria, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(removeTargets);
            }
            else
            {
                GameController.ExhaustCoroutine(removeTargets);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator EachPlayerSelectsAndDestroysCards(Func<HeroTurnTakerController, bool> heroCriteria,
            Func<HeroTurnTakerController, Card, bool> cardCriteria, bool optional = false, List<SelectCardDecision> storedResults = null)
        {
            // Builds each hero's decision over AllCards, with cardCriteria bound to that hero so
            // the same card can be valid for one player and not another.
            Func<HeroTurnTakerController, SelectCardDecision> GetSelectCardDecision = (HeroTurnTakerController hero) =>
               new SelectCardDecision(GameController, hero, SelectionType.DestroyCard, AllCards, optional, false,
               (Card c) => cardCriteria(hero, c), cardSource: GetCardSource());

            // The response destroys whatever card the decision selected, so it depends on the
            // engine calling it only for decisions with a selection.
            Func<SelectCardDecision, IEnumerator> DestroyCardResponse = (SelectCardDecision d) => DestroyCard(d.SelectedCard);

            // The engine runs one decision-and-destroy step per hero passing heroCriteria, and
            // those decisions are collected in storedResults.
            IEnumerator actionE = GameController.SelectCardAndDoAction_ManyPlayers(heroCriteria, GetSelectCardDecision, DestroyCardResponse, storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(actionE);
            }
            else
            {
                GameController.ExhaustCoroutine(actionE);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator SwitchCardsAtLocations(TurnTakerController ttc, Location source, Location destination, bool shuffleSourceAfterwards = false, bool shuffleDestinationAfterwards = false, bool reverseCardOrder = false)
        {
            // The shuffle and card-order flags are handed to the engine unchanged.
            IEnumerator switching = GameController.SwitchCardsAtLocations(ttc, source, destination, shuffleSourceAfterwards, shuffleDestinationAfterwards, reverseCardOrder, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(switching);
            }
            else
            {
                GameController.ExhaustCoroutine(switching);
                yield return null;
            }
            yield break;
        }

        protected IEnumerator PlayTopCardOfEachDeckInTurnOrder(Func<TurnTakerController, bool> turnTakerCriteria, TurnTaker responsibleTurnTaker = null, bool isPutIntoPlay = false, bool playAnotherIfLimitedAndInPlay = false)
        {
            // The matching controllers are copied into an array first, so the play order is fixed
            // before any card is played.
            TurnTakerController[] ttcs = GameController.FindTurnTakerControllersWhere(turnTakerCriteria).ToArray();
            // The loop also stops as soon as this card leaves play or loses its game text, so a
            // played card that removes it cancels the remaining plays.
            for (int i = 0; i < ttcs.Count() && Card.IsInPlayAndHasGameText; i++)
            {
                TurnTakerController ttc = ttcs.ElementAt(i);
                // Only incapacitated or out-of-game heroes and villain teams are skipped; other
                // turn takers with that flag still play their top card.
                if (ttc.IsIncapacitatedOrOutOfGame && (ttc.IsHero || ttc.IsVillainTeam))
                {
                    continue;
                }

                // Per-card messages are turned off, and the responsible turn taker and play flags
                // are passed through unchanged for every deck.
                IEnumerator playingCard = PlayTopCardOfDeck(ttc, showMessage: false, playAnotherIfLimitedAndInPlay: playAnotherIfLimitedAndInPlay, isPutIntoPlay: isPutIntoPlay, responsibleTurnTaker: responsibleTurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playingCard);
                }
                else
                {
                    GameController.ExhaustCoroutine(playingCard);
                    yield return null;
                }
            }
            yield break;
        }

        protected IEnumerator SelectAndFlipCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, int? numberOfCardsToFlip = 1,
            bool toFaceDown = true, bool optional = false, int? requiredDecisions = null, List<FlipCardAction> storedResults = null, bool treatAsIfPutIntoPlay = false,
            Func<Card, object> choiceOrdering = null)
        {
            // numberOfCardsToFlip and requiredDecisions are forwarded as given. In the non-Unity
            // branch nothing is yielded after ExhaustCoroutine, so the enumerator ends without
            // producing a value.
            IEnumerator flipping = GameController.SelectAndFlipCards(decisionMaker, cardCriteria, numberOfCardsToFlip, toFaceDown, optional, requiredDecisions, storedResults, treatAsIfPutIntoPlay, choiceOrdering, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(flipping);
            }
            else
            {
                GameController.ExhaustCoroutine(flipping);
            }
            yield break;
        }

        protected IEnumerator FlipCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, bool toFaceDown = true, bool optional = false, List<FlipCardAction> storedResults = null, bool treatAsIfPutIntoPlay = false, Func<Card, object> choiceOrdering = null)
        {
            // Goes through this class's SelectAndFlipCards with no count and no required
            // decisions, so the flip wraps a second coroutine layer.
            IEnumerator flipping = SelectAndFlipCards(decisionMaker, cardCriteria, null, toFaceDown, optional, null, storedResults, treatAsIfPutIntoPlay, choiceOrdering);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(flipping);
            }
            else
            {
                GameController.ExhaustCoroutine(flipping);
            }
            yield break;
        }

        protected IEnumerator EachHeroDealsThemselvesDamage(LinqTurnTakerCriteria heroCriteria, Func<Card, int?> damageAmount, DamageType damageType)
        {
            // heroCriteria must not be null, because both its Criteria and its Description are
            // read. Only heroes that are not incapacitated or out of the game are offered, and the
            // choice may be decided automatically.
            IEnumerator dealing = SelectTurnTakersAndDoAction(DecisionMaker, new LinqTurnTakerCriteria(tt => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt), heroCriteria.Description),
                SelectionType.DealDamageSelf, (tt) => DealDamageToSelfResponse(tt, damageAmount, damageType), allowAutoDecide: true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealing);
            }
            else
            {
                GameController.ExhaustCoroutine(dealing);
                yield return null;
            }
            yield break;
        }

        private IEnumerator DealDamageToSelfResponse(TurnTaker tt, Func<Card, int?> damageAmount, DamageType damageType)
        {
            IEnumerator findingCharacterCard;
            List<Card> storedCharacter = new List<Card>();
            // The character card is found through a decision, so a hero with more than one
            // character card may have to choose which one takes the damage.
            findingCharacterCard = FindCharacterCard(tt, SelectionType.DealDamageSelf, storedCharacter, true, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(findingCharacterCard);
            }
            else
            {
                GameController.ExhaustCoroutine(findingCharacterCard);
                yield return null;
            }
            // If no character card was stored, for example because none was available, no damage
            // is dealt.
            Card character = storedCharacter.FirstOrDefault();
            if (character != null)
            {
                IEnumerator dealingDamage;
                // The character is both the damage source and its only target, which makes this
                // self-inflicted damage.
                dealingDamage = DealDamage(character, (Card c) => c == character, damageAmount, damageType);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealingDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealingDamage);
                    yield return null;
                }
            }
            yield break;
        }

        protected IEnumerator MoveIntoPlay(TurnTakerController mover, Card card, TurnTaker whosePlayArea)
        {
            // The mover, the card and the destination play area are forwarded unchanged, along
            // with this card as source.
            IEnumerator moveCoroutine = GameController.MoveIntoPlay(mover, card, whosePlayArea, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(moveCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(moveCoroutine);
            }
        }

        protected Journal Journal
        {
            get
            {
                // Gives a shorter path to the game's journal, which the damage and destruction
                // queries below read from.
                return GameController.Game.Journal;
            }
        }

        protected HeroTurnTakerController ToHeroTurnTakerController(TurnTaker tt)
        {
            // Converts the turn taker to its hero form before the lookup, so it is meant for hero
            // turn takers.
            return GameController.FindHeroTurnTakerController(tt.ToHero());
        }

        protected CardController FindCardController(Card card)
        {
            return GameController.FindCardController(card);
        }

        protected bool HasBeenDealtDamageThisTurn(Card card)
        {
            // Only entries with an Amount above 0 count, so a hit reduced to 0 does not mark the
            // card as damaged this turn.
            return Journal.DealDamageEntriesThisTurn().Any(e => e.TargetCard == card && e.Amount > 0);
        }

        protected bool HasBeenDealtDamageThisTurn(Func<DealDamageJournalEntry, bool> entryCriteria)
        {
            // No amount filter is applied here; the caller's criteria decide whether zero-damage
            // entries count.
            return Journal.DealDamageEntriesThisTurn().Any(entryCriteria);
        }

        protected bool HasBeenDestroyedThisTurn(Func<Card, bool> cardCriteria)
        {
            // The criteria are checked against the card recorded in each destruction entry from
            // this turn.
            return Journal.DestroyCardEntriesThisTurn().Any(e => cardCriteria(e.Card));
        }

        protected bool CanCardBeConsideredLowestHitPoints(Card target, Func<Card, bool> targetCriteria, int ranking = 1)
        {
            // Checks whether target is in the set the engine returns for this ranking, not whether
            // it equals a single card, so any card in that set qualifies.
            return GameController.FindAllTargetsWithLowestHitPoints(ranking, targetCriteria, GetCardSource(), 1).Contains(target);
        }

        protected IEnumerable<Card> FindAllTargetsWithLowestHitPoints(Func<Card, bool> cardCriteria, int ranking)
        {
            // Uses the same engine call as CanCardBeConsideredLowestHitPoints, returning the whole
            // set for the ranking.
            return GameController.FindAllTargetsWithLowestHitPoints(ranking, cardCriteria, GetCardSource(), 1);
        }

        protected IEnumerable<Card> OrderTargetsByLowestHitPoints(Func<Card, bool> cardCriteria)
        {
            // Ordering and filtering are done by the engine, with this card passed as source.
            return GameController.OrderTargetsByLowestHitPoints(cardCriteria, GetCardSource());
        }

        protected IEnumerator GameOver(EndingResult endingResult, string endingText, bool showEndingTextAsMessage = false, GameAction actionSource = null)
        {
            // The ending text, its display flag and the triggering action are forwarded unchanged,
            // along with this card as source.
            IEnumerator gameOver = GameController.GameOver(endingResult, endingText, showEndingTextAsMessage, actionSource, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(gameOver);
            }
            else
            {
                GameController.ExhaustCoroutine(gameOver);
            }
        }
    }
}
