/*
 * Serves as a hero character card. Its power reorders the top cards of the hero's own deck. Its
 * three incapacitated abilities let a chosen hero draw a card, let a chosen hero play a card, or
 * put the top card of a chosen player's trash back onto that player's deck. Every step builds a
 * coroutine and then either yields it through the Unity game controller or exhausts it at once, so
 * each step finishes before the next one starts.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.NightMist
{
    public class DarkWatchNightMistCharacterCardController : HeroCharacterCardController
    {
        public DarkWatchNightMistCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Checks the deck size before reordering: a single card has nothing to reorder, so the
        /// power only announces it.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Only a deck of exactly one card takes this branch. Any other size, including zero or
            // two, goes to the reveal below.
            if (TurnTaker.Deck.Cards.Count() == 1)
            {
                Card card = TurnTaker.Deck.TopCard;
                IEnumerator coroutine;
                // The message is sent at high priority and carries the card itself, so the card
                // can be shown alongside the text.
                coroutine = SendMessage("The only card in " + TurnTaker.Name + "'s deck is " + card.Title + ". Putting it back.", Priority.High, new Card[] { card });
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
                // Asks for the top three cards of this hero's own deck, and DecisionMaker chooses
                // the order in which they go back.
                IEnumerator coroutine = RevealTheTopCardsOfDeck_MoveInAnyOrder(this.DecisionMaker, this.TurnTaker, 3);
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

        /// <summary>
        /// Indexes 0, 1 and 2 select the three abilities. The switch has no default, so any other
        /// index does nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // The choice of which hero draws is made through this hero's controller,
                        // even while it is incapacitated.
                        IEnumerator coroutine = this.SelectHeroToDrawCard(this.HeroTurnTakerController, false, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        IEnumerator coroutine = this.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // storedResults captures the chosen turn taker, so the move below happens
                        // only if a choice was actually made.
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        IEnumerator coroutine = SelectTurnTaker(HeroTurnTakerController, selectionType: SelectionType.MoveCardOnDeck, storedResults:storedResults);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        // Skips the move entirely when no turn taker was selected.
                        if (DidSelectTurnTaker(storedResults))
                        {
                            TurnTaker tt = storedResults.First().SelectedTurnTaker;
                            // The selected player's top trash card goes onto that same player's
                            // deck, not onto this hero's deck.
                            coroutine = MoveCard(tt.Trash.TopCard, tt.Deck, false, false, false, true, true);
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
                        break;
                    }
            }
        }
    }
}
