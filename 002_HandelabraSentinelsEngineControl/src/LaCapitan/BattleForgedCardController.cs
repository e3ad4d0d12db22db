using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{

    /// <summary>
    /// Crew that hits the weakest non-villain target and plays a villain card when its damage
    /// destroys a target.
    /// </summary>
    public class BattleForgedCardController : CardController
    {
        public BattleForgedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonVillainTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            // At the end of your turn, this card deals the non-villain target with the lowest HP H energy damage.
            base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => !c.IsVillain, TargetType.LowestHP, this.H, DamageType.Energy, false, false, 1, 1, null, null);

            // Whenever a target is destroyed by damage from this card, play the top card of the villain deck.
            this.AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed && d.ActionSource is DealDamageAction && ((DealDamageAction)d.ActionSource).DamageSource.IsSameCard(base.Card), new Func<DestroyCardAction, IEnumerator>(this.PlayTheTopCardOfTheVillainDeckWithMessageResponse), TriggerType.PlayCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }
    }
}
