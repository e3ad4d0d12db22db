/*
 * Gives this card's hero a card draw each time a villain card is actually destroyed, and protects
 * that draw from mode cards. One trigger fires after each successful villain destruction and runs
 * DrawCardResponse, which posts a message and then offers an optional draw. A second trigger runs
 * before cancellations. It catches a cancel whose source chain includes a mode card and that
 * targets a decision or draw made by this card, and hands it to CancelResponse.
 * AskIfCardMayPreventAction likewise refuses mode cards the right to prevent this hero's draws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class AmmoDropCardController : CardController
    {
        public AmmoDropCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddTrigger((DestroyCardAction destroyCard) => destroyCard.WasCardDestroyed && IsVillain(destroyCard.CardToDestroy.Card), DrawCardResponse, TriggerType.DrawCard, TriggerTiming.After, isActionOptional: false, requireActionSuccess: true);
            AddTrigger((CancelAction c) => c.CardSource != null && c.CardSource.CardSourceChain.Any((CardSource cs) => cs.Card != null && cs.Card.IsMode) && (c.ActionToCancel.IsDecisionAction || c.ActionToCancel is DrawCardAction) && c.ActionToCancel.CardSource != null && c.ActionToCancel.CardSource.Card == Card, CancelResponse, TriggerType.CancelAction, TriggerTiming.Before, isActionOptional: false, requireActionSuccess: true);
        }

        public override bool AskIfCardMayPreventAction<T>(TurnTakerController ttc, CardController preventer)
        {
            // Returns false only for a draw by this card's own turn taker that a mode card tries
            // to prevent. Any other action type, player or preventer is allowed.
            if (typeof(T) == typeof(DrawCardAction) && ttc == TurnTakerController && preventer.Card.IsMode)
            {
                return false;
            }
            return true;
        }

        private IEnumerator DrawCardResponse(DestroyCardAction destroyCard)
        {
            // optional: true lets the player decline the draw.
            IEnumerator drawCard = DrawCard((HeroTurnTaker)null, optional: true);
            string description = string.Format("{0} allows {1} to draw a card.", Card.Title, TurnTaker.Name);
            IEnumerator message = GameController.SendMessageAction(description, Priority.Medium, GetCardSource());
            // The message runs to completion before the draw starts, so the log shows the
            // announcement first.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(message);
                yield return GameController.StartCoroutine(drawCard);
            }
            else
            {
                GameController.ExhaustCoroutine(message);
                GameController.ExhaustCoroutine(drawCard);
                yield return null;
            }
        }
    }
}
