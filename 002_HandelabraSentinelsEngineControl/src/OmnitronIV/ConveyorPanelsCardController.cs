/*
 * Keeps drones from taking melee damage while this card is in play. At the start of its own turn
 * taker's turn, it plays the top card of the environment deck with a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class ConveyorPanelsCardController : CardController
    {
        public ConveyorPanelsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.Target.IsDrone && (dd.DamageType == DamageType.Melee));
            // The start-of-turn trigger matches only this card's turn taker, so other turns never
            // play an environment card.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(base.PlayTheTopCardOfTheEnvironmentDeckWithMessageResponse), TriggerType.PlayCard);
        }
    }
}
