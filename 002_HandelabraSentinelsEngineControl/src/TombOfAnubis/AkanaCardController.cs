/*
 * Card that plays the top card of the environment deck, with a message, after a villain target is
 * destroyed.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class AkanaCardController : CardController
    {
        public AkanaCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //When a villain target is destroyed, play the top card of the environment deck.
            Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.CardToDestroy.Card.IsVillain && 
            d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed;
            
            // With After timing and the WasCardDestroyed test, a destruction that did not happen
            // plays no card.
            this.AddTrigger<DestroyCardAction>(criteria, PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse, TriggerType.PlayCard, TriggerTiming.After);
        }
    }
}
