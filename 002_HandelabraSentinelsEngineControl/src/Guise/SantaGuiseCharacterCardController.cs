/*
 * Runs the powers and incapacitated abilities of a hero character card built around face-down
 * "gifts". Power 0 sends an announcement, then calls GiveAGift for each hero turn taker selected
 * under heroCriteria, which refills an empty deck from the trash when it can and moves the top
 * card into that hero's play area. Power 1 lets the decision maker pick at most one hero, whose
 * face-down play-area cards UnwrapGifts turns face up. The three incapacitated abilities are
 * discard-then-draw, granting a power plus a flip, and flipping one face-down card. Each engine
 * step is a coroutine that is either yielded to Unity or run to completion with ExhaustCoroutine,
 * so steps finish in the order written.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
    public class SantaGuiseCharacterCardController : HeroCharacterCardController
    {
        /// <summary>
        /// The token line is shown only while the pool's CurrentValue is above zero; the condition
        /// looks the pool up again by identifier each time it is evaluated.
        /// </summary>
        public SantaGuiseCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Show number of tokens in Unlucky pile.
            this.SpecialStringMaker.ShowTokenPool(this.Card.FindTokenPool(TokenPool.UnluckyPoolIdentifier)).Condition = () => this.Card.FindTokenPool(TokenPool.UnluckyPoolIdentifier).CurrentValue > 0;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Built on each use and shared by both powers: only hero turn takers that are neither
            // incapacitated nor out of the game can be selected, so a downed hero gets no gift and
            // cannot be unwrapped.
            LinqTurnTakerCriteria heroCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes");

            switch (index)
            {
                case 0:
                    {
                        // The announcement finishes before any selection starts, so the message
                        // always comes before the card moves, even if no hero ends up receiving a
                        // card.
                        IEnumerator coroutine = this.SendMessage(this.Card.Title + " moves the top card of each hero deck face-down in their play area! Ho ho ho!", Priority.Low, null, true);
                        // Under Unity the step is yielded so the engine can play it out before
                        // continuing; otherwise ExhaustCoroutine drives it to the end at once.
                        // Every coroutine in this file follows the same branch.
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        // GiveAGift runs once for each selected hero, with that hero's turn taker.
                        // No count or minimum is passed here, unlike power 1, which passes 1 and
                        // 0.
                        coroutine = SelectTurnTakersAndDoAction(this.DecisionMaker, heroCriteria, SelectionType.MoveCardFaceDownToYourPlayArea, (tt) => GiveAGift(tt), null, false, null, null, true);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        break;
                    }
                case 1:
                    {
                        // Flip all face-down cards in the play area of up to one hero face up.
                        IEnumerator coroutine = SelectTurnTakersAndDoAction(this.DecisionMaker, heroCriteria, SelectionType.FlipCardFaceUp, (tt) => UnwrapGifts(tt), 1, false, 0, null, false);
                        if (UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Moves one card from the top of the hero's deck into that hero's play area. The trash is
        /// shuffled in only when the deck is empty, so a hero who still has deck cards keeps their
        /// trash.
        /// </summary>
        private IEnumerator GiveAGift(TurnTaker hero)
        {
            // If the deck is empty, shuffle trash into deck.
            if (hero.Deck.IsEmpty)
            {
                // With both piles empty there is nothing to give. A message is sent and the method
                // ends before it reaches the top-card lookup.
                if (hero.Trash.IsEmpty) // Trash is empty too
                {
                    string specialString = "Oh the humanity!";
                    // The flavor line starts as the default string and is replaced only for three
                    // exact, case-sensitive identifiers; any other identifier keeps the default.
                    if (hero.Identifier == "Tempest")
                    {
                        specialString = "Oh the Maerynianity!";
                    }
                    else if (hero.Identifier == "SkyScraper")
                    {
                        specialString = "Oh the Thorathianity!";
                    }
                    else if (hero.Identifier == "OmnitronX")
                    {
                        specialString = "Oh the singularity!";
                    }
                    // Chooses the verb for the message: a deck definition marked plural reads
                    // "have", any other reads "has".
                    string hasOrHave = hero.DeckDefinition.IsPlural ? "have" : "has";
                    string barrenDeckSpecial = string.Format("{0} {1} no cards in their deck or trash, so they can't get a present! [i]{2}[/i]", hero.Name, hasOrHave, specialString);
                    IEnumerator coroutine = this.SendMessage(barrenDeckSpecial, Priority.Medium, null, false);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }

                    // Nothing left to do, so return
                    yield break;
                }
                else // Trash is not empty
                {
                    // The trash is known to be non-empty here, so after the shuffle the deck holds
                    // those cards and TopCard below finds one.
                    IEnumerator coroutine = this.ShuffleTrashIntoDeck(hero);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                    }
                }
            }

            Card topCard = hero.Deck.TopCard; // Can be null if trash and deck are empty, but we return earlier in that scenario.
            // If the deck still yields no card, the hero simply receives nothing and no flip or
            // move is attempted.
            if (topCard != null)
            {
                // The flip happens while the card is still on the deck, before the move, so it
                // arrives in the play area already turned. UnwrapGifts later finds such cards
                // through IsFaceDownNonCharacter.
                IEnumerator coroutine = this.FlipCard(topCard, false, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
                // The destination is the receiving hero's own play area, not the play area of this
                // card's owner.
                coroutine = this.MoveCard(topCard, hero.PlayArea, false, false, false, false, false, null, base.TurnTaker, null, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                }
            }
        }

        /// <summary>
        /// Flips every card in this one hero's play area that is face-down and not a character
        /// card. The selector c.PlayIndex.Value orders the flips, so a card with play index 3 flips
        /// before one with play index 7.
        /// </summary>
        private IEnumerator UnwrapGifts(TurnTaker hero)
        {
            // Flip all face-down cards in this hero's play area face up, in order of play.
            IEnumerator coroutine = this.FlipCards(this.DecisionMaker,
                new LinqCardCriteria(
                    (Card c) => c.Location == hero.PlayArea && c.IsFaceDownNonCharacter,
                    "face-down cards in " + hero.Name + "'s play area",
                    true,
                    false,
                    null,
                    null),
                false,
                false,
                null,
                true,
                (Card c) => c.PlayIndex.Value);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Each index maps to one incapacitated ability. An index outside 0 to 2 matches no case,
        /// and the method ends without acting.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Collects every discard action so the draw step below can tell which
                        // players actually discarded.
                        List<DiscardCardAction> storedResultsDiscard = new List<DiscardCardAction>();
                        // With 0 and 1, each player may discard at most one card and may also
                        // discard none.
                        IEnumerator coroutine = this.EachPlayerDiscardsCards(0, 1, storedResultsDiscard, true, 0, false, null);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        // Draws happen only if at least one discard took place. The draw filter
                        // keeps a hero only if one of its stored actions has WasCardDiscarded set,
                        // so with three players of whom two discard, only those two draw. If
                        // nobody discarded, a message explains why nothing is drawn.
                        if (this.DidDiscardCards(storedResultsDiscard))
                        {
                            // Then each player who discarded a card draws a card.
                            coroutine = EachPlayerDrawsACard((HeroTurnTaker htt) => storedResultsDiscard.Any((DiscardCardAction d) => d.WasCardDiscarded && d.HeroTurnTakerController.HeroTurnTaker == htt), false, true, null, true);
                            if (this.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(coroutine);
                            }
                        } else
                        {
                            // Send a message 
                            coroutine = this.SendMessage("No heroes discarded any cards, so no cards will be drawn.", Priority.Medium, null, true);
                            if (this.UseUnityCoroutines)
                            {
                                yield return this.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                this.GameController.ExhaustCoroutine(coroutine);
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // Records which hero was chosen to use a power, so the flip can be offered
                        // to that same hero afterwards.
                        List<SelectTurnTakerDecision> storedResultsPower = new List<SelectTurnTakerDecision>();
                        IEnumerator coroutine = this.SelectHeroToUsePower(this.DecisionMaker, false, false, false, storedResultsPower, null, true, true);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        // If no hero was selected, nothing more happens; the IsHero check also
                        // stops the flip when the selection is not a hero.
                        if (this.DidSelectTurnTaker(storedResultsPower))
                        {
                            TurnTaker selectedHero = this.GetSelectedTurnTaker(storedResultsPower);
                            // The flip decision goes to the selected hero's own controller, not to
                            // DecisionMaker. Only face-up hero non-character cards in play
                            // qualify, and at most one is flipped.
                            if (selectedHero.IsHero)
                            {
                                // That player may flip one face-up hero non-character card in play.
                                coroutine = this.SelectAndFlipCards(FindHeroTurnTakerController(selectedHero.ToHero()), 
                                    new LinqCardCriteria(
                                        (Card c) => c.IsInPlay && c.IsHero && !c.IsCharacter && !c.IsFaceDownNonCharacter,
                                        "hero non-character", 
                                        true, 
                                        false,
                                        null,
                                        null),
                                    1, true, false, null, null, false, null);
                                if (this.UseUnityCoroutines)
                                {
                                    yield return this.GameController.StartCoroutine(coroutine);
                                }
                                else
                                {
                                    this.GameController.ExhaustCoroutine(coroutine);
                                }
                            }
                        }
                        
                        break;
                    }
                // Here DecisionMaker chooses, and the criteria check only IsFaceDownNonCharacter,
                // so character cards are never offered; the count passed is 1.
                case 2:
                    {
                        // Flip one face-down card in play face-up.
                        IEnumerator coroutine = this.SelectAndFlipCards(this.DecisionMaker,
                            new LinqCardCriteria(
                                (Card c) => c.IsFaceDownNonCharacter,
                                "face-down",
                                true,
                                false,
                                null,
                                null),
                            1, false, false, null, null, true, null);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                        }
                        break;
                    }
            }

            yield break;
        }
    }
}
