/*
 * When played, destroys every environment card, then plays the top card of its owner's deck once
 * for each destruction counted. The destroy step records its DestroyCardAction results in a list.
 * GetNumberOfCardsDestroyed turns that list into a single count that drives both the message and
 * the number of plays. With a count of 0, a different message is sent and no card is played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class TerraformingCardController : CardController
    {
        public TerraformingCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // Destroy all environment cards. Omnitron plays a card for each card destroyed this way.

            List<DestroyCardAction> destroyedCards = new List<DestroyCardAction>();

            {
                // Results are collected in destroyedCards. The play count comes from these
                // results, not from a separate search of environment cards.
                IEnumerator destroyE = DestroyCards(DecisionMaker, (Card card) => card.IsEnvironment, storedResults: destroyedCards);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }

            // Example: three environment cards destroyed gives 3, so the loop below plays three
            // cards.
            int cardsToPlay = GetNumberOfCardsDestroyed(destroyedCards);

            if (cardsToPlay > 0)
            {
                // Chooses the noun for the message: 1 gives "card", any larger count gives
                // "cards".
                string cardText = cardsToPlay == 1 ? "card" : "cards";

                {
                    IEnumerator message = GameController.SendMessageAction($"Destroyed {cardsToPlay} environment {cardText}. Omnitron tries to play {cardsToPlay} {cardText}!"
                            , Priority.High, GetCardSource());

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        yield return null;
                    }
                }
                Log.Debug($"Destroyed {cardsToPlay} environment {cardText}. Omnitron tries to play {cardsToPlay} {cardText}!");
            }
            else
            {
                IEnumerator message = GameController.SendMessageAction($"There are no environment cards to destroy.", Priority.Medium, GetCardSource());

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There are no environment cards to destroy.");
            }

            // Each play is finished before the next one starts, and optional: false means it is
            // not offered as a choice. A count of 0 skips the loop.
            for (int i = 0; i < cardsToPlay; i++)
            {
                IEnumerator playE = PlayTopCardOfDeck(TurnTakerController, optional: false);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playE);
                }
                else
                {
                    GameController.ExhaustCoroutine(playE);
                    yield return null;
                }
            }
        }
    }
}
