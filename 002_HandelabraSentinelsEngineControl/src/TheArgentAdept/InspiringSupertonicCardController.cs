/*
 * Song card with two steps. Perform offers a hero the chance to use a power. Accompany restores 2
 * HP to this hero's character card. Each step builds one engine coroutine and either yields it
 * through Unity or exhausts it synchronously before a single null yield.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class InspiringSupertonicCardController : SongCardController
    {
        public InspiringSupertonicCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // A hero may use a power
            IEnumerator coroutine = SelectHeroToUsePower(this.HeroTurnTakerController, false, true, false, null, null, true, true);
            // Under Unity the coroutine is started and yielded. Otherwise ExhaustCoroutine drives
            // it to completion here, and the null yield still gives the caller one step.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator ActivateAccompany()
        {
            // You gain 2HP
            IEnumerator coroutine = GainHP(this.CharacterCard, 2);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
