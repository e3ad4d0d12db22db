/*
 * Implements a card that flips Ambuscade to her cloaked side when played, if she is not already
 * flipped.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class PersonalCloakingDeviceCardController : CardController
    {
        public PersonalCloakingDeviceCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // If {Ambuscade} is not flipped, flip her.
            if (!base.CharacterCard.IsFlipped)
            {
                // Flipping her swaps in her flipped-side triggers. While this card stays in play,
                // her start-of-turn check keeps her from flipping back.
                IEnumerator coroutine = base.FlipCard(this.CharacterCardController);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
