/*
 * Environment card whose effects are all continuous triggers, and whose Play does nothing. While
 * it is in play, heroes cannot play hero cards and lightning damage is increased by 2. It destroys
 * itself at the start of its own next turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class LeakingRoomCardController : CardController
    {
        public LeakingRoomCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Heroes cannot play hero cards
            this.CannotPlayCards((TurnTakerController turnTaker) => turnTaker.IsHero, (Card c) => c.IsHero);

            // Lightning damage deals 2 extra damage
            ITrigger dealExtraDamage = this.AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == DamageType.Lightning, 2, null);

            // At the start of Environment Turn destroy this card 
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }
    }
}
