/*
 * Tachyon's hero character card, with a power that reveals the top card of her deck and lets her
 * discard it, and three incapacitated abilities chosen by index. Each step runs a library
 * coroutine and waits for it to end, yielding it to the engine under Unity or draining it
 * synchronously otherwise, so later steps see earlier results.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.Tachyon {
	public class TachyonCharacterCardController : HeroCharacterCardController {
		public TachyonCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}

		/// <summary>
		/// Index 0 lets one player play a card, 1 lets one player draw a card, and 2 returns a card
		/// from a hero trash to its owner's hand; any other index does nothing.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index) {
			switch (index) {
				case 0:
                    //One player may play a card now.
                    IEnumerator playCardE = base.SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, null, false, true);
                    if (base.UseUnityCoroutines) {
                        yield return base.GameController.StartCoroutine(playCardE);
                    } else {
                        base.GameController.ExhaustCoroutine(playCardE);
                        yield return null;
					}
					break;
                case 1:
                    //One player may draw a card now.
                    IEnumerator drawCardE = base.SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(drawCardE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(drawCardE);
                        yield return null;
                    }
                    break;
                case 2:
                    // The selection decision is written into this list so that its result can be
                    // read after the coroutine ends.
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    //Select a card in a hero trash and put it into its owner's hand.
                    IEnumerator e = base.SelectCard(this.HeroTurnTakerController, SelectionType.MoveCardToHandFromTrash, 
                        new LinqCardCriteria(
                            (Card c) => c.IsInTrash && c.Location.IsHero, 
                            "cards in a player's trash"), 
                        storedResults);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    // Goes on only if the selection was completed with a card chosen; otherwise
                    // nothing moves.
                    if (storedResults.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
                    {
                        Card selectedCard = storedResults.FirstOrDefault().SelectedCard;
                        // The card goes to the hand of the hero who owns the trash it sits in, not
                        // to the hand of Tachyon's player.
                        Location ownerHand = selectedCard.Location.OwnerTurnTaker.ToHero().Hand;
                        e = base.MoveCard(selectedCard, ownerHand, false, false, false, true, false, null, null, null, false, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                    break;
			}
			yield break;
		}

        /// <summary>
        /// Reveals the top card so it can go with the choice, puts it back in the deck, asks
        /// whether to discard the deck's top card, and finally returns anything still in the
        /// revealed area to the deck.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            List<Card> cards = new List<Card>();
            IEnumerator revealE = RevealCards(this.TurnTaker.Deck, 1, cards, false, RevealedCardDisplay.ShowRevealedCards, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(revealE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(revealE);
                yield return null;
            }
            Card revealedCard = base.GetRevealedCard(cards);
            // An empty deck reveals nothing, which leaves revealedCard null; the move is then
            // skipped and the question is asked with no card attached.
            if (revealedCard != null)
            {
                // The revealed card leaves the revealed area and goes back into the deck before
                // the question is asked.
                IEnumerator moveE = base.MoveCard(revealedCard, this.TurnTaker.Deck, false, false, false, true, false, null, null, null, false, false, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(moveE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
            //Tachyon may discard the top card of {TachyonsDeck}.
            List<YesNoDecision> yesNo = new List<YesNoDecision>();
            IEnumerable<Card> choices = null;
            if (revealedCard != null) choices = new Card[] { revealedCard };
            // The amount in the yes/no decision is 1. The choices argument passes the revealed
            // card along with the decision, or null when the deck was empty.
            IEnumerator topCardE = MakeYesNoAmountDecision(this.HeroTurnTakerController, SelectionType.DiscardFromDeck, 1, false, false, yesNo, null, choices);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(topCardE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(topCardE);
                yield return null;
            }
            // Only a yes answer discards; any other answer leaves the deck as it is.
            if (DidPlayerAnswerYes(yesNo))
            {
                IEnumerator discard = this.DiscardTopCard(this.TurnTaker.Deck);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(discard);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(discard);
                    yield return null;
                }
            }
            // Cleanup sends any card still in Tachyon's revealed area back to her deck, so nothing
            // stays revealed after the power.
            List<Location> locations = new List<Location>();
            locations.Add(this.TurnTaker.Revealed);
            IEnumerator e = CleanupCardsAtLocations(locations, this.TurnTaker.Deck, false, true, false, false, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }


            yield break;
        }
    }
}
