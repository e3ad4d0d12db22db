/*
 * Runs a one-turn card that, when played, reveals the top card of each selected hero's deck. A
 * revealed one-shot is played. Any other revealed card goes to that hero's trash, and a character
 * card found for that hero takes 2 psychic damage from this card. Whatever is left in the hero's
 * revealed area then goes back to the deck, and the card destroys itself at the end of its owner's
 * turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class GhostlyImagesCardController : CardController
    {
        public GhostlyImagesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Eligible heroes are active and have at least one card in their deck, so each
            // selected hero has a card to reveal.
            IEnumerator e = this.SelectTurnTakersAndDoAction(this.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame && tt.Deck.Cards.Count() > 0, "players with cards in their deck"), SelectionType.RevealCardsFromDeck, (TurnTaker tt) => this.RevealCardAndDoSomething(tt), null, false, null, null, true, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield return null;
        }

        private IEnumerator RevealCardAndDoSomething(TurnTaker tt)
        {
            List<Card> storedResults = new List<Card>();
            IEnumerator e = base.RevealCards(tt.Deck, 1, storedResults, false, RevealedCardDisplay.Message, null);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // If nothing was revealed, card is null and the method goes straight to the cleanup.
            Card card = storedResults.FirstOrDefault();
            if (card != null)
            {
                if (card.IsOneShot)
                {
                    // The one-shot is played through the hero's own controller, with this card's
                    // turn taker and card source passed along.
                    e = this.GameController.PlayCard(this.GameController.FindTurnTakerController(tt), card, true, null, false, null, base.TurnTaker, false, null, null, null, false, false, true, base.GetCardSource(null));
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                }
                else
                {
                    // A card that is not a one-shot is discarded before the damage step.
                    e = base.MoveCard(card, tt.Trash, false, false, false, true, false, null, base.TurnTaker, null, false, false, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    List<Card> storedCharacter = new List<Card>();
                    // A hero can have more than one character card, so the one to take the damage
                    // is found first.
                    e = base.FindCharacterCardToTakeDamage(tt, storedCharacter, this.Card, 2, DamageType.Psychic);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }

                    Card characterCard = storedCharacter.FirstOrDefault();
                    // If no character card is found, the damage step is skipped.
                    if (characterCard != null)
                    {
                        e = this.DealDamage(base.Card, characterCard, 2, DamageType.Psychic, false, false, false, null, null, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                    }
                }
            }

            // Cleanup covers only the revealed area and sends any card still there, such as one
            // that was not moved out, back to the hero's deck.
            List<Location> locations = new List<Location>
            {
                tt.Revealed,
            };
            e = base.CleanupCardsAtLocations(locations, tt.Deck, false, true, false, false, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // The card lasts one turn: it destroys itself at the end of its owner's turn.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard, null);
        }
    }
}
