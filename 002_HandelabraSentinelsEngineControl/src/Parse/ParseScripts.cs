/*
 * Implements three cards of one hero deck: two cards that reveal cards from a deck and return
 * them, and a character card with a power and three incapacitated abilities. Syntactic Analysis
 * reveals two cards from a chosen active hero's deck and offers them one at a time to be played,
 * drawn or discarded, then puts any leftovers back. Updated Intel reacts after another villain
 * card enters play by letting the decision maker look at a deck's top card and keep it on top or
 * send it to the bottom. Both reveal cards into the owning turn taker's Revealed location and end
 * with a cleanup that returns whatever remains there to the deck. Each coroutine these methods
 * start is run through the same branch: started on the game controller under Unity, or exhausted
 * on the spot followed by a null yield otherwise.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Parse
{
    /// <summary>
    /// Card controller whose Play handles up to two revealed cards; its private DrawCardResponse
    /// backs the "Draw it" option.
    /// </summary>
    public class SyntacticAnalysisCardController : CardController
    {
        //reveal the top 2 cards of an active hero's deck. play, draw or discard any of them. return the rest to that deck
        public SyntacticAnalysisCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Runs four stages in order: pick an active hero, reveal up to two of their cards, offer
        /// play/draw/discard for them, then return what is left and clean up.
        /// </summary>
        public override IEnumerator Play()
        {
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
            // The criteria leave out incapacitated and out-of-game turn takers, so only active
            // heroes can be picked.
            IEnumerator coroutine = SelectHeroTurnTaker(DecisionMaker, SelectionType.RevealCardsFromDeck, storedResults, false, false, new LinqTurnTakerCriteria((TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame, "active heroes"));
            // Under Unity the coroutine runs on the game controller; otherwise it is exhausted
            // synchronously and a null is yielded so the enumerator still steps once.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            TurnTaker hero = GetSelectedTurnTaker(storedResults);
            // A missing choice or a non-hero result skips everything below, so nothing is
            // revealed.
            if (hero != null && hero.IsHero)
            {
                HeroTurnTakerController heroTTC = FindHeroTurnTakerController(hero.ToHero());
                List<Card> revealedCards = new List<Card>();
                // The list holds only the cards actually revealed; the branches below handle a
                // count of zero, one or two.
                coroutine = RevealCards(hero.Deck, 2, revealedCards, false, RevealedCardDisplay.None);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                if (revealedCards.Count() > 0)
                {
                    Card selected = null;
                    // A single card is announced and picked automatically. With two, the choice is
                    // optional, so the hero may decline, leaving selected null and skipping the
                    // loop.
                    if (revealedCards.Count() == 1)
                    {
                        coroutine = SendMessage("There was only 1 card to reveal.", Priority.High, revealedCards);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        selected = revealedCards.First();
                    }
                    else
                    {
                        List<SelectCardDecision> store = new List<SelectCardDecision>();
                        coroutine = SelectCard(heroTTC, SelectionType.PlayDrawOrDiscard, revealedCards, store, optional: true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        selected = GetSelectedCard(store);
                    }
                    // Each pass offers the three options for one card. Once an option is
                    // performed, that card leaves the list and the next remaining card is offered
                    // without a new choice. Declining ends the loop. Example: A and B revealed,
                    // hero picks B and draws it; A is then offered, and if declined the list keeps
                    // just A.
                    while (selected != null)
                    {
                        // "Play it" is enabled only when CanPlayCard returns CanPlay, and "Draw
                        // it" only when the hero can draw. "Discard it" has no condition and moves
                        // the card to the hero's trash.
                        var options = new List<Function>(new Function[]
                        {
                            new Function(heroTTC, "Play it", SelectionType.PlayCard, () => GameController.PlayCard(heroTTC, selected, false, cardSource: GetCardSource()), GameController.CanPlayCard(FindCardController(selected)) == CanPlayCardResult.CanPlay),
                            new Function(heroTTC, "Draw it", SelectionType.DrawCard, () => DrawCardResponse(selected), CanDrawCards(heroTTC)),
                            new Function(heroTTC, "Discard it", SelectionType.DiscardCard, () => GameController.MoveCard(TurnTakerController, selected, hero.Trash, responsibleTurnTaker: hero))
                        });
                        List<SelectFunctionDecision> functionDecision = new List<SelectFunctionDecision>();
                        // The true argument lets the hero decline; the selected card is attached
                        // to the decision so it is shown with the options.
                        coroutine = SelectAndPerformFunction(heroTTC, options, true, functionDecision, associatedCards: selected.ToEnumerable());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        // An empty decision list or a decision with no function counts as
                        // declining.
                        var result = functionDecision.FirstOrDefault();
                        if (result != null && result.SelectedFunction != null)
                        {
                            // Removing the handled card keeps the list equal to the cards still in
                            // the Revealed location, which the count checks below rely on.
                            revealedCards.Remove(selected);
                            if (revealedCards.Count() > 0)
                            {
                                selected = revealedCards.First();
                            }
                            else
                            {
                                selected = null;
                            }
                        }
                        else
                        {
                            selected = null;
                        }
                    }
                }
                // A single leftover card goes straight back to the deck with a message. No
                // ordering choice is needed.
                if (revealedCards.Count() == 1)
                {
                    coroutine = MoveCard(revealedCards.First(), hero.Deck, showMessage: true, responsibleTurnTaker: hero);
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
                else if (revealedCards.Count() == 2)
                {
                    Card cardForTop = null;
                    List<SelectCardDecision> storeOption = new List<SelectCardDecision>();
                    // This choice is not optional, so with two cards a selection is expected.
                    coroutine = SelectCard(heroTTC, SelectionType.MoveCardOnDeck, revealedCards, storeOption, false, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    cardForTop = GetSelectedCard(storeOption);
                    if (cardForTop != null)
                    {
                        // Picks the card that was not chosen for the top.
                        Card card = (from c in revealedCards
                                     where c != cardForTop
                                     select c).FirstOrDefault();
                        // The unchosen card is moved first and the chosen one second, so the
                        // chosen card is placed last and lands on top of the other.
                        coroutine = GameController.MoveCard(TurnTakerController, card, heroTTC.HeroTurnTaker.Deck);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        // The top-card decision is passed as the move's decision source.
                        coroutine = GameController.MoveCard(TurnTakerController, cardForTop, heroTTC.HeroTurnTaker.Deck, decisionSources: storeOption.CastEnumerable<SelectCardDecision, IDecision>());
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
                // Whatever is still in the hero's Revealed location goes back to their deck,
                // whichever branch above ran, including when no card was revealed.
                List<Location> revealedLocations = new List<Location>();
                revealedLocations.Add(hero.Revealed);
                coroutine = CleanupCardsAtLocations(revealedLocations, hero.Deck);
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
            yield break;
        }

        /// <summary>
        /// The card is still in the Revealed location when drawn. It is first put back into its
        /// owner's deck, and then that hero draws, so the draw is expected to take this card. For a
        /// non-hero owner nothing happens.
        /// </summary>
        private IEnumerator DrawCardResponse(Card card)
        {
            TurnTaker turnTaker = card.Owner;
            if (turnTaker.IsHero)
            {
                turnTaker.MoveCard(card, turnTaker.Deck, false, 0, true, false);
                var coroutine = this.DrawCard(turnTaker.ToHero());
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
    /// Card controller with one trigger that lets a deck's top card be inspected and repositioned.
    /// </summary>
    public class UpdatedIntelCardController : CardController
    {
        //Whenever another villain card enters play: Look at the top card of a deck. Place it on the top or bottom of that deck.
        public UpdatedIntelCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires after any villain card other than this one enters play, so this card entering
            // play does not set it off.
            AddTrigger((CardEntersPlayAction p) => p.CardEnteringPlay != this.Card && IsVillain(p.CardEnteringPlay), TakeAPeekResponse, TriggerType.RevealCard, TriggerTiming.After);
        }

        /// <summary>
        /// The steps run in order: choose a deck, reveal one card, pick top or bottom, then clean
        /// up. With no deck chosen, the handler ends at once.
        /// </summary>
        private IEnumerator TakeAPeekResponse(CardEntersPlayAction action)
        {
            // Select a deck
            var storedDeck = new List<SelectLocationDecision>();
            // The predicate accepts every location, so the choice is among whatever decks
            // SelectADeck offers.
            var makeChoice = SelectADeck(DecisionMaker, SelectionType.RevealCardsFromDeck, (Location l) => true, storedDeck, true);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(makeChoice);
            }
            else
            {
                GameController.ExhaustCoroutine(makeChoice);
                yield return null;
            }

            var deck = GetSelectedLocation(storedDeck);
            if (deck != null)
            {
                // Reveal the card.
                var storedCard = new List<Card>();
                // One card is revealed into the Revealed location of the deck's owner.
                makeChoice = RevealCards(deck, 1, storedCard, false, RevealedCardDisplay.None);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(makeChoice);
                }
                else
                {
                    GameController.ExhaustCoroutine(makeChoice);
                    yield return null;
                }

                // Move the revealed card to the top or bottom of the deck.
                var revealedCard = storedCard.FirstOrDefault();
                // If the deck had nothing to reveal, the move is skipped but the cleanup below
                // still runs.
                if (revealedCard != null)
                {
                    // Let the player choose if they should go on top or bottom.
                    var dests = new List<MoveCardDestination>();
                    // Both destinations are the same deck, top or bottom, so the decision maker's
                    // choice only sets the card's position.
                    dests.Add(new MoveCardDestination(deck, toBottom: false));
                    dests.Add(new MoveCardDestination(deck, toBottom: true));

                    makeChoice = SelectLocationAndMoveCard(DecisionMaker, revealedCard, dests);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(makeChoice);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(makeChoice);
                        yield return null;
                    }
                }

                // Clean up the revealed cards.
                makeChoice = CleanupCardsAtLocations(new List<Location>() { deck.OwnerTurnTaker.Revealed }, deck);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(makeChoice);
                }
                else
                {
                    GameController.ExhaustCoroutine(makeChoice);
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Character card controller for a variant of Parse with one power and three incapacitated
    /// abilities.
    /// </summary>
    public class FugueStateParseCharacterCardController : HeroCharacterCardController
    {
        // Parse is really good at playing cards this turn and allowing other heroes to play cards this turn.
        public FugueStateParseCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The index is ignored, so every call runs the same power.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Play the bottom card of the deck.
            var coroutine = PlayBottomCardOfDeck(DecisionMaker, this.TurnTakerController);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If a card was discarded, play the bottom card of another hero's deck.
            if (Journal.MoveCardEntriesThisTurn().Any((MoveCardJournalEntry m) => m.IsDiscard && m.ResponsibleTurnTaker == this.TurnTaker))
            {
                // Select target hero.
                var storedChoice = new List<SelectTurnTakerDecision>();
                // The true argument makes the pick optional. The criteria leave out this turn
                // taker and inactive heroes.
                var pick = SelectHeroTurnTaker(DecisionMaker, SelectionType.PlayBottomCard, storedChoice, true, false,
                    new LinqTurnTakerCriteria((TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame && tt != this.TurnTaker, "other active heroes"));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(pick);
                }
                else
                {
                    GameController.ExhaustCoroutine(pick);
                    yield return null;
                }
                var target = GetSelectedTurnTaker(storedChoice);
                if (target != null && target.IsHero)
                {
                    // Bottom deck.
                    var targetControl = FindTurnTakerController(target);
                    // The chosen hero's own controller is the decision maker for playing from
                    // their deck.
                    coroutine = PlayBottomCardOfDeck(targetControl.ToHero(), targetControl, true);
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
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Indexes 0, 1 and 2 map to the three abilities; any other index does nothing.
            switch (index)
            {
                case 0:
                    // Select an ongoing card to destroy.
                    var destroy = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"));
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(destroy);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(destroy);
                        yield return null;
                    }
                    break;
                case 1:
                    // Select a hero to draw a card.
                    var draw = SelectHeroToDrawCard(DecisionMaker);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(draw);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(draw);
                        yield return null;
                    }
                    break;
                case 2:
                    // Set the phase order.
                    var storedChoice = new List<SelectTurnTakerDecision>();
                    // The hero chosen here is the only turn taker the status effect below applies
                    // to.
                    var choose = SelectHeroTurnTaker(DecisionMaker, SelectionType.ChoosePhaseOrder, storedChoice, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(choose);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(choose);
                        yield return null;
                    }

                    // Let the selected hero choose their phase order.
                    var target = GetSelectedTurnTaker(storedChoice);
                    if (target != null)
                    {
                        // IsSpecificTurnTaker restricts the phase-order effect to the selected
                        // hero. If no hero was selected, no effect is added.
                        var se = new ChoosePhaseOrderStatusEffect();
                        se.TurnTakerCriteria.IsSpecificTurnTaker = target;
                        choose = AddStatusEffect(se);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(choose);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(choose);
                            yield return null;
                        }
                    }

                    break;
            }
        }
    }
}
