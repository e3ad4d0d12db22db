/*
 * Draws 2 cards when played, and at the start of its owner's turn returns itself to that player's
 * hand, so it can be played again. It derives from CardController directly, so the tool-returning
 * play step of ToolCardController does not apply to it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class ToolBoxCardController : CardController
    {
        public ToolBoxCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = DrawCards(HeroTurnTakerController, 2);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ReturnToHandResponse, TriggerType.MoveCard);
        }

        private IEnumerator ReturnToHandResponse(PhaseChangeAction action)
        {
            // Both coroutines are created first and run in order: the message comes first, then
            // the move to hand.
            IEnumerator coroutine = SendMessage($"{Card.Title} returns itself to {TurnTaker.Name}'s hand.", Priority.Low, null, true);
            IEnumerator moveToHandCoroutine = MoveCard(Card, HeroTurnTaker.Hand);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(moveToHandCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(moveToHandCoroutine);
            }
        }
    }
}
