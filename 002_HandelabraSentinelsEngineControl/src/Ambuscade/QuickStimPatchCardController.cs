/*
 * Implements a one-shot card that heals Ambuscade by H, shuffles the villain trash into the
 * villain deck, then plays the top card of the villain deck.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class QuickStimPatchCardController : CardController
    {
        public QuickStimPatchCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Ambuscade regains {H} HP.
            IEnumerator gainCoroutine = GainHP(CharacterCard, this.GameController.Game.H);

            // Shuffle all cards in the villain trash into the villain deck.
            IEnumerator shuffleCoroutine = ShuffleTrashIntoDeck(TurnTaker);

            // Play the top card of the villain deck.
            IEnumerator playCoroutine = PlayTheTopCardOfTheVillainDeckResponse(null);

            // The three coroutines are built up front but run strictly in order, so the played
            // card comes from the freshly shuffled deck. For example, with an H of 3 she regains 3
            // HP before the shuffle.
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainCoroutine);
                yield return base.GameController.StartCoroutine(shuffleCoroutine);
                yield return base.GameController.StartCoroutine(playCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainCoroutine);
                base.GameController.ExhaustCoroutine(shuffleCoroutine);
                base.GameController.ExhaustCoroutine(playCoroutine);
                yield return null;
            }
        }
    }
}
