/*
 * Shields this hero while the card is in play at the cost of its actions: its character card is
 * immune to damage, it cannot play cards or use powers, and at the start of its turn it may
 * destroy this card.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class TelekineticCocoonCardController : CardController
    {

        public TelekineticCocoonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //immune to damage, cannot play cards or use powers; at the start of your turn, you may destroy this card
            this.AddImmuneToDamageTrigger((DealDamageAction damage) => damage.Target == this.CharacterCard);
            // The null check keeps a missing controller from matching; only this card's own
            // controller is blocked, here and for powers below.
            this.CannotPlayCards((TurnTakerController tt) => tt != null && tt == this.TurnTakerController);
            this.CannotUsePowers((TurnTakerController tt) => tt != null && tt == this.TurnTakerController);
            // The destruction is offered only at the start of this card's own turn taker's turn.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.YouMayDestroyThisCardResponse), TriggerType.DestroyCard);
        }
    }
}
