/*
 * When played, runs EachPlayerDiscardsCards with counts of 1 and then restores 3 HP to the villain
 * character card. The HP gain only starts after the discard step has finished on either coroutine
 * branch.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class LongConCardController : CardController
    {
        public LongConCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = EachPlayerDiscardsCards(1, 1, null, true);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The HP goes to CharacterCard, not to this one-shot, which has no HP of its own here.
            coroutine = GainHP(CharacterCard, 3);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
