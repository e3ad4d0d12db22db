/*
 * Reveals the top card of the owner's deck. If that card has a number, the character card deals
 * itself that much infernal damage and then deals two chosen targets the same amount. The revealed
 * card is then moved to the trash. A final cleanup returns anything still in the revealed area to
 * the deck, and it runs even when nothing was revealed.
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
    public class ScouringMistsCardController : CardController
    {
        public ScouringMistsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<Card> storedResults = new List<Card>();

            // Reveals one card into storedResults and shows it to players as a message.
            IEnumerator coroutine = RevealCards(base.TurnTaker.Deck, 1, storedResults, false, RevealedCardDisplay.Message, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If nothing was revealed, the method skips straight to the cleanup.
            if (storedResults.Count() > 0)
            {
                Card card = storedResults.First();
                // Only a card with a number causes damage, but a card without one is still moved
                // to the trash below. Example: a revealed 3 deals 3 damage to the character card
                // and 3 to each of two chosen targets.
                if (card.MagicNumber != null)
                {
                    int magicNumber = card.MagicNumber.Value;
                    // Both coroutines are built first and then run in order, so the self-damage
                    // always lands before the damage to the targets.
                    IEnumerator selfDamageCoroutine = DealDamage(CharacterCard, CharacterCard, magicNumber, DamageType.Infernal, false, false, false, null);
                    IEnumerator targetDamageCoroutine = SelectTargetsAndDealDamage(CharacterCard, 2, DamageType.Infernal, magicNumber, false, 0, false, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(selfDamageCoroutine);
                        yield return GameController.StartCoroutine(targetDamageCoroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(selfDamageCoroutine);
                        GameController.ExhaustCoroutine(targetDamageCoroutine);
                        yield return null;
                    }
                }

                // Moving the card to the trash takes it out of the revealed area before the
                // cleanup runs.
                coroutine = MoveCard(card, base.TurnTaker.Trash, false);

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

            // Anything still left in the Revealed location is returned to the deck.
            coroutine = CleanupCardsAtLocations(new List<Location> { TurnTaker.Revealed }, TurnTaker.Deck, false, true, false, false, false, true);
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
