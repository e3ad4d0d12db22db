/*
 * Lets Tachyon play cards from hand when this card is played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class LightningReflexesCardController : CardController
    {
        public LightningReflexesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }
        /// <summary>
        /// Plays up to 2 cards from the hand of this card's hero, and the quoted text makes those
        /// plays optional. The coroutine is yielded or exhausted, so the plays finish before Play
        /// ends.
        /// </summary>
        public override IEnumerator Play()
        {
            // "You may play 2 cards"
            IEnumerator e = SelectAndPlayCardsFromHand(HeroTurnTakerController, 2, false, 0);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            yield break;
        }
    }
}
