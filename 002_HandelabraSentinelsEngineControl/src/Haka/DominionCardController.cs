/*
 * Gives a card a trigger that runs after any destroy action in which an environment card was
 * actually destroyed. The trigger posts a message naming this card and its owner, then lets a card
 * be drawn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
	public class DominionCardController : CardController
	{
		public DominionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            //Whenever an environment card is destroyed,
            this.AddTrigger((DestroyCardAction destroyCard) => destroyCard.CardToDestroy.Card.IsEnvironment && destroyCard.WasCardDestroyed,
            //that player may draw a card
            DrawCardResponse,
            TriggerType.DrawCard,
            TriggerTiming.After);
        }

        private IEnumerator DrawCardResponse(DestroyCardAction destroyCard)
        {
            string message = string.Format("{0} allows {1} to draw a card.", this.Card.Title, this.TurnTaker.Name);
            IEnumerator messageCoroutine = GameController.SendMessageAction(message, Priority.Medium, this.GetCardSource());
            IEnumerator drawCoroutine = DrawCard((HeroTurnTaker)null, true);

            // Both coroutines are built before either runs. In both branches the message finishes
            // before the draw starts, so the message appears ahead of the draw.
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(messageCoroutine);
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(messageCoroutine);
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
        }
	}
}
