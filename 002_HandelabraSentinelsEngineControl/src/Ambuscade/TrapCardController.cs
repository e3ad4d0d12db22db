/*
 * Base for trap cards: playing one never puts it into play but turns it face up and shuffles it
 * into the owner's deck, where it waits as a visible trap. Subclasses define DealTrapDamage, and
 * DiscardAfterDetonation clears the trap away, face down into the trash in a normal game or off to
 * the side in a challenge game. A special string counts face-up copies in the deck and shows in
 * the effects list only while this card is face up in a deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public abstract class TrapCardController : CardController
    {
        public TrapCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(delegate()
            {
                // Matches by identifier, so every face-up copy of this trap in a deck is counted,
                // not only this card.
                int faceUpCount = GameController.FindCardsWhere((Card c) => c.Identifier == Card.Identifier && c.IsInDeck && c.IsFaceUp, true).Count();
                return "There " + GenericStringExtensions.ToString_NumberOfCards(faceUpCount, Card.Title + " trap", true) + " face-up in the villain deck.";
            }, delegate()
            {
                return true;
            }, null);
        }

        //When this card is drawn or played, shuffle it face-up into the villain deck.
        public override IEnumerator Play()
        {
            // Only an unflipped card is shuffled; for a flipped card Play does nothing.
            if (!this.Card.IsFlipped)
            {
                Log.Debug(this.Card.Title + " is shuffled face-up into the villain deck...");
                IEnumerator messageE = base.SendMessage(this.Card.Title + " is shuffled face-up into the villain deck...");
                // Takes effect at once, before any of the three coroutines built here runs, so the
                // card enters the deck already face up.
                this.Card.SetFaceUp(true);
                IEnumerator moveToDeckE = base.MoveCard(this.Card, this.TurnTaker.Deck, true, false, false, true);
                IEnumerator shuffleE = base.ShuffleDeck(DecisionMaker, TurnTaker);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageE);
                    yield return this.GameController.StartCoroutine(moveToDeckE);
                    yield return this.GameController.StartCoroutine(shuffleE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageE);
                    this.GameController.ExhaustCoroutine(moveToDeckE);
                    this.GameController.ExhaustCoroutine(shuffleE);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Traps never stay in play; they sit face up in the deck instead.
        /// </summary>
        public override bool CanEnterPlay { get { return false; } }
        public override bool AllowSpecialStringsInEffectsList { get { return base.Card.IsFaceUp && base.Card.Location.IsDeck; } }

        public abstract IEnumerator DealTrapDamage();

        public IEnumerator DiscardAfterDetonation()
        {
            // Challenge branch: the trap goes off to the side, and if another card was on top of
            // the deck, that card is held aside too so the play reaches the card beneath it; the
            // held card is then returned to the deck.
            if (base.IsGameChallenge)
            {
                // Read before the trap moves; e.g. deck [A, trap, ...] gives A, while deck [trap,
                // B, ...] gives the trap itself and skips the holding steps.
                Card setAsideCard = this.TurnTaker.Deck.TopCard;
                IEnumerator setAsideE;
                setAsideE = base.MoveCard(this.Card, this.TurnTaker.OffToTheSide);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(setAsideE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(setAsideE);
                    yield return null;
                }
                if(setAsideCard != this.Card)
                {
                    // The trap was not on top, so removing it leaves the same top card, which is
                    // read again and set aside.
                    setAsideCard = this.TurnTaker.Deck.TopCard;
                    setAsideE = base.MoveCard(setAsideCard, this.TurnTaker.OffToTheSide);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(setAsideE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(setAsideE);
                        yield return null;
                    }
                }

                // E.g. deck [A, trap, B]: the trap and A are aside, so B is played.
                IEnumerator e = base.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, true);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(e);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(e);
                    yield return null;
                }

                // setAsideCard holds the re-read top card here, so this returns that held card to
                // the deck after the play.
                if (setAsideCard != this.Card)
                {
                    IEnumerator playAsideE = base.MoveCard(setAsideCard, TurnTaker.Deck);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(playAsideE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(playAsideE);
                        yield return null;
                    }
                }
            }
            else
            {
                // Turned face down first, undoing the face-up state Play set, before the card goes
                // to the trash.
                this.Card.SetFaceUp(false);
                IEnumerator discardE;
                discardE = base.MoveCard(this.Card, TurnTaker.Trash);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(discardE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(discardE);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
