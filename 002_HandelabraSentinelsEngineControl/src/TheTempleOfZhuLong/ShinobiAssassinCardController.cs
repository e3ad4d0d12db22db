/*
 * Makes a card that refuses to be drawn, discarded from a deck, revealed or played from a deck
 * without entering play. In each case it is put into play, and the interrupted action moves on to
 * the next card. The out-of-play triggers are registered as start-of-game triggers, and most of
 * them route to one response that cancels or rewrites the original action. Two fields carry state
 * between triggers: the canceled draw, which a later trigger replaces with a fresh draw, and that
 * draw's card source, which AskIfCardSourceIsReplaced reports while the replacement draw runs.
 * While in play the card cannot be destroyed; a destroy attempt moves it onto a hero's deck
 * instead.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TheTempleOfZhuLong
{
    public class ShinobiAssassinCardController : CardController
    {
        /// <summary>
        /// Set by the draw branch of the response when it cancels a draw. The after-trigger on that
        /// same DrawCardAction finds it here, clears it and draws a replacement. It is null
        /// otherwise, so every other draw is ignored.
        /// </summary>
        private DrawCardAction _cancelDrawAction;
        /// <summary>
        /// Holds the card source of the canceled draw only while the replacement draw runs, so
        /// AskIfCardSourceIsReplaced can report it; it is null at all other times.
        /// </summary>
        private CardSource _drawCardSource;
        public override bool CanBeDestroyed { get {
                // Once it is out of play, for example back in a deck, the card can be destroyed
                // normally.
                if (Card.IsInPlayAndHasGameText) { return false; } // Indestructible while in play.
                return true; } }

        public ShinobiAssassinCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Puts this controller on the ReplacesCardSource list, which pairs with the
            // AskIfCardSourceIsReplaced override below.
            AddThisCardControllerToList(CardControllerListType.ReplacesCardSource);
            // Keep these arguments in step with the damage call in Play, so the target shown is
            // the one that gets hit.
            SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1);
        }

        public override IEnumerator Play()
        {
            // One non-environment target with the lowest HP takes 3 melee damage from this card;
            // environment targets are never chosen.
            var coroutine = DealDamageToLowestHP(this.Card, 1, c => !c.IsEnvironment, 3, DamageType.Melee);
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
        }

        public override void AddStartOfGameTriggers()
        {
            // Before-timing lets the response cancel the draw before it resolves and put this card
            // into play instead.
            AddTrigger((DrawCardAction d) => d.CardToDraw == Card, OnTopOfDeckResponse, TriggerType.PutIntoPlay, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, true);
            // Only a discard into a trash triggers this, and not while the card is a face-down
            // non-character card. Moves that IsDiscardingFromHeroIncapacitation flags are
            // excluded.
            AddTrigger((MoveCardAction m) => m.IsDiscard && m.CardToMove == Card && !m.CardToMove.IsFaceDownNonCharacter && m.Destination.IsTrash && !IsDiscardingFromHeroIncapacitation(m), OnTopOfDeckResponse, TriggerType.PutIntoPlay, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, true);
            // After-timing is used because the response edits the finished revealed list: it
            // removes this card and, where allowed, reveals a replacement.
            AddTrigger((RevealCardsAction r) => r.RevealedCards.Contains(Card), OnTopOfDeckResponse, TriggerType.PutIntoPlay, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, true);
            // Plays by the environment and plays caused by this card itself are excluded. The
            // second exclusion keeps the response's own PlayCard calls from triggering this again.
            AddTrigger((PlayCardAction p) => p.CardToPlay == Card && !p.TurnTakerController.TurnTaker.IsEnvironment && (p.CardSource == null || p.CardSource.Card != Card), OnTopOfDeckResponse, TriggerType.PutIntoPlay, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, true);
            // Pairs with the PlayCardAction branch of the response, which points a play's
            // ActionSource at itself as a marker. When such a play from a hero deck completes, the
            // next card of that deck is played, keeping the original put-into-play flag, turn
            // taker and bottom-or-top side.
            AddTrigger((CompletedCardPlayAction c) => c.CardPlayed == Card && c.Origin.IsDeck && c.Origin.OwnerTurnTaker.IsHero && c.PlayCardAction.ActionSource != null && c.PlayCardAction.ActionSource == c.PlayCardAction, c => PlayTopCardOfDeck(FindTurnTakerController(c.Origin.OwnerTurnTaker), false, 1, false, null, null, null, c.IsPutIntoPlay, c.TurnTakerController.TurnTaker, c.PlayedFromBottom), TriggerType.PutIntoPlay, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, true);
            // After-timing on exactly the draw that was canceled, so the replacement draw starts
            // only once the canceled draw has finished.
            AddTrigger((DrawCardAction d) => _cancelDrawAction != null && d == _cancelDrawAction, DrawNewCardResponse, TriggerType.DrawCard, TriggerTiming.After, ActionDescription.Unspecified, false, false, null, true);
        }
        /// <summary>
        /// True only when a card moves out of a hero's deck into an environment-owned location and
        /// none of that hero's character cards is a target.
        /// </summary>
        private bool IsDiscardingFromHeroIncapacitation(MoveCardAction m)
        {
            if(m.Destination.OwnerTurnTaker.IsEnvironment && m.Origin.OwnerTurnTaker.IsHero && m.Origin.IsDeck)
            {
                return !m.Origin.OwnerTurnTaker.ToHero().CharacterCards.Any(c => c.IsTarget);            
            }
            return false;
        }
        /// <summary>
        /// Builds the log text from the action type, then handles each type. A reveal is edited in
        /// place, a discard from a deck is canceled and replaced, a draw is canceled and replaced
        /// later, and a play becomes a put-into-play. hasBeenPlayed stops the shared tail from
        /// logging and playing a second time after the discard branch has done both.
        /// </summary>
        private IEnumerator OnTopOfDeckResponse(GameAction ga)
        {
            bool hasBeenPlayed = false;
            // Read before anything moves, while the card's location still names the owner whose
            // action is being interrupted.
            string ownerName = Card.Location.OwnerTurnTaker.Name;
            string message = null;
            if (ga is DrawCardAction)
            {
                message = ownerName + " would have drawn " + Card.Title + "! It will be put into play instead, then the next card will be drawn.";
            }
            else if (ga is MoveCardAction)
            {
                message = ownerName + " would have discarded " + Card.Title + "! It will be put into play instead, then the next card will be discarded.";
            }
            else if (ga is RevealCardsAction)
            {
                RevealCardsAction revealAction = ga as RevealCardsAction;
                string nextCard = ".";
                // For an environment location no replacement card is revealed, so the message ends
                // without promising one.
                if (!revealAction.SearchLocation.IsEnvironment)
                {
                    nextCard = ", then the next card will be revealed.";
                }
                message = ownerName + " would have revealed " + Card.Title + "! It will be put into play instead" + nextCard;
            }
            else if (ga is PlayCardAction)
            {
                PlayCardAction playAction = ga as PlayCardAction;
                string whereFrom = "top";
                if (playAction.FromBottom)
                {
                    whereFrom = "bottom";
                }
                message = Card.Title + " is on the " + whereFrom + " of " + playAction.Origin.GetFriendlyName() + "! It will be put into play, then the next card will be played.";
            }
            if (ga is RevealCardsAction)
            {
                RevealCardsAction revealed = ga as RevealCardsAction;
                // Removing the card keeps it out of whatever the revealing effect does with its
                // results.
                revealed.RemoveCardFromRevealedCards(Card);
                // Only a fixed-count reveal outside the environment gets a replacement. One more
                // card is revealed from the same end of the same location and added to the
                // original list, so the count is kept whenever a card is available.
                if (revealed.RevealCardsUntil == null && !revealed.SearchLocation.IsEnvironment)
                {
                    List<Card> storedResults = new List<Card>();
                    IEnumerator revealCoroutine = RevealCards(revealed.SearchLocation, 1, storedResults, revealed.FromBottom, RevealedCardDisplay.None);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(revealCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(revealCoroutine);
                        yield return null;
                    }
                    foreach (Card c in storedResults)
                    {
                        revealed.AddCardToRevealedCards(c);
                    }
                }
            }
            else if (ga is MoveCardAction)
            {
                MoveCardAction discard = ga as MoveCardAction;
                if (discard.IsDiscard && discard.Origin.IsDeck)
                {
                    Location deck = discard.Origin;
                    IEnumerable<Card> deckCards = deck.Cards;
                    // The discard is canceled before this card moves, so the original action never
                    // takes it to the trash.
                    IEnumerator coroutine = this.CancelAction(discard, true, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    if (message != null)
                    {
                        coroutine = SendMessage(message, Priority.High);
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
                    // Unlike the other branches, the discard branch plays the card itself, before
                    // discarding the next card. It then sets hasBeenPlayed so the shared tail does
                    // not play it again.
                    IEnumerator playCoroutine = PlayCard(Card, true);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(playCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(playCoroutine);
                        yield return null;
                    }
                    hasBeenPlayed = true;
                    // Counts the deck after this card has left it. If it was the last card, the
                    // owner's trash is shuffled in so that there is a card to discard in its
                    // place.
                    if (deckCards.Count() == 0) // Handle shuffle
                    {
                        IEnumerator eShuffle = ShuffleTrashIntoDeck(deck.OwnerTurnTaker);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(eShuffle);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(eShuffle);
                            yield return null;
                        }
                    }
                    // If the deck is still empty after the shuffle, no replacement discard
                    // happens. For example, if this card was alone in its deck and the trash was
                    // empty, nothing is discarded in its place.
                    if (deckCards.Count() > 0) // Discard next card when applicable
                    {
                        Card topCard = deck.TopCard;
                        // The next top card goes to its own owner's trash.
                        IEnumerator eDiscard = MoveCard(topCard, topCard.Owner.Trash, false, false, false, true, false, null, null, null, false, false, true);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(eDiscard);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(eDiscard);
                            yield return null;
                        }
                    }
                }
            }
            else if (ga is DrawCardAction)
            {
                // Stored so that the after-trigger on this same draw can tell it apart from all
                // other draws.
                _cancelDrawAction = ga as DrawCardAction;
                // The card is not played inside this branch; the shared tail below logs and plays
                // it.
                IEnumerator cancelCoroutine = this.CancelAction(ga, false, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(cancelCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(cancelCoroutine);
                    yield return null;
                }
            }
            if (!hasBeenPlayed)
            {
                if (message != null)
                {
                    IEnumerator coroutine = SendMessage(message, Priority.High);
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
                // A play action is not canceled but rewritten to put this card into play. Its
                // ActionSource is pointed at itself, which is the marker the
                // CompletedCardPlayAction trigger checks before playing the next card.
                if (!(ga is PlayCardAction))
                {
                    IEnumerator coroutine = PlayCard(Card, true);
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
                else
                {
                    PlayCardAction playAction = ga as PlayCardAction;
                    playAction.IsPutIntoPlay = true;
                    playAction.ActionSource = ga;
                }
            }
        }
        /// <summary>
        /// A hero that is not incapacitated or out of the game is chosen, and this card is moved
        /// onto that hero's deck. If no hero is selected, the card stays where it is.
        /// </summary>
        public override IEnumerator DestroyAttempted(DestroyCardAction d)
        {
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
            IEnumerator e = SelectHeroTurnTaker(DecisionMaker, SelectionType.MoveCardOnDeck, storedResults, false, false,
                new LinqTurnTakerCriteria((TurnTaker tt) => !tt.ToHero().IsIncapacitatedOrOutOfGame));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            if (DidSelectTurnTaker(storedResults))
            {
                TurnTaker deckOwner = GetSelectedTurnTaker(storedResults);
                e = MoveCard(Card, deckOwner.Deck, false, false, false, true, true, null, null, null, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }

        private IEnumerator DrawNewCardResponse(DrawCardAction d)
        {
            // Cleared first so the after-trigger cannot match this same draw again.
            _cancelDrawAction = null;
            _drawCardSource = d.CardSource;
            // While the replacement draw runs, the canceled draw's source is attached to this
            // controller, so AskIfCardSourceIsReplaced answers with it.
            AddAssociatedCardSource(_drawCardSource);
            IEnumerator drawCoroutine = DrawCard(d.HeroTurnTaker, false, null, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
            // Detached right after the draw, so later actions by this card keep their own source.
            RemoveAssociatedCardSource(_drawCardSource);
            _drawCardSource = null;
            yield break;
        }

        /// <summary>
        /// Returns the canceled draw's source only for a source belonging to this controller that
        /// carries it as an associated source; null means there is no replacement.
        /// </summary>
        public override CardSource AskIfCardSourceIsReplaced(CardSource cardSource)
        {
            if (cardSource.CardController == this && cardSource.AssociatedCardSources.Contains(_drawCardSource))
            {
                return _drawCardSource;
            }
            return null;
        }
    }
}
