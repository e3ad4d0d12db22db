/*
 * Reveals cards from the owner's trash, puts up to 2 Gladiator cards among them into play and
 * returns the rest, then flips the character card when it is not a target. The steps run in that
 * order, so the target check sees the state left after the Gladiators enter play.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class GetBackInThereCardController : BloodswornCardController
    {

        public GetBackInThereCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // Reveal cards from your trash. Put up to 2 Gladiators into play.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsGladiator, "Gladiator"), 2);
            // Each coroutine is either yielded to the engine or run to completion on the spot,
            // depending on UseUnityCoroutines; both branches keep the step working in either mode.
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            // If your character card is not a target, flip it.
            if (!CharacterCard.IsTarget)
            {
                coroutine = FlipCard(CharacterCardController);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
