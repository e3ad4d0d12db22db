/*
 * Base class for tool cards. Playing a subclass that does not override Play first returns the tool
 * cards in play to their owners' hands, with no move display.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public abstract class ToolCardController : CardController
    {
        public ToolCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Each tool in play goes back to the hand of its own owner.
            IEnumerator coroutine = ReturnCardsInPlayToOwnersHand(new LinqCardCriteria((Card c) => c.IsTool, "tool", true, false), MoveCardDisplay.None);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }

            yield break;
        }
    }
}
