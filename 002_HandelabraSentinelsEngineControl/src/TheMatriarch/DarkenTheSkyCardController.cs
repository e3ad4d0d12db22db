/*
 * When played, plays fowl cards from its owner's trash and then plays the card with identifier
 * MaskOfTheMatriarch from that trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
 
namespace Handelabra.Sentinels.Engine.Controller.TheMatriarch
{
    public class DarkenTheSkyCardController : CardController
    {
        /// <summary>
        /// Same identifier that TheMatriarchTurnTakerController looks up to play the mask at game
        /// start.
        /// </summary>
        private const string MASK_OF_THE_MATRIARCH_IDENTIFIER = "MaskOfTheMatriarch";

        public DarkenTheSkyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = PlayCardsFromLocation(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsFowl, "fowl", true, false, null, null), true, true);
            IEnumerator playMaskCoroutine = PlayCardFromLocation(TurnTaker.Trash, MASK_OF_THE_MATRIARCH_IDENTIFIER, true, null, false, true, true);

            // The fowl play finishes before the mask play starts in either coroutine mode, so the
            // mask always comes out after the fowl.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(playMaskCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(playMaskCoroutine);
            }

            yield break;
        }
    }
}
