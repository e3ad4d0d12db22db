/*
 * Whenever a villain target is destroyed, the villain character card deals H-1 psychic damage to
 * each hero target.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class MariaHelenasRevengeCardController : CardController
    {
        public MariaHelenasRevengeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        } 

        public override void AddTriggers()
        {
            // When a villain target is destroyed, the villain character card deals each hero target H-1 psychic damage.
            Func<DestroyCardAction, bool> criteria = (DestroyCardAction d) => d.CardToDestroy.Card.IsVillain && d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed;
            // The criteria require WasCardDestroyed, so a destroy action that did not remove the
            // card does not fire, and the response runs after the action; with H = 3, each hero
            // target takes 2.
            this.AddTrigger<DestroyCardAction>(criteria, (DestroyCardAction p) => this.DealDamage(base.CharacterCard, (Card c) => c.IsHero, this.H - 1, DamageType.Psychic, false, false, null, null, null, false, null, null, false), TriggerType.DealDamage, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }
            
    }
}
