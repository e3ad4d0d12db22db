/*
 * Play effect that restores 2 HP to the hero character card and then has the hero draw one card,
 * running each as a nested coroutine and finishing the heal before the draw begins.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    public class VitalitySurgeCardController : CardController
    {
        public VitalitySurgeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //"Haka regains 2 HP."
            IEnumerator regainE = GainHP(CharacterCard, 2);
            // In synchronous mode ExhaustCoroutine drains the heal completely, so the HP change is
            // applied before the draw is created.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(regainE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(regainE);
                yield return null;
            }

            //"Draw a card."
            IEnumerator drawE = DrawCard(HeroTurnTakerController.HeroTurnTaker);
            // Same two-mode pattern for the draw; nothing follows it but the end of the iterator.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }
            yield break;
        }
    }
}
