/*
 * While in play, reduces by 2 any damage of 5 or more dealt to hero cards. For example, 6 becomes
 * 4, and 4 stays 4.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class ShieldingWindsCardController : CardController
    {
        public ShieldingWindsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The amount threshold and the hero criterion must both hold for the reduction to
            // apply.
            this.AddReduceDamageTrigger((DealDamageAction dd) => dd.Amount >= 5, 2, null, (Card c) => c.IsHero);
        }

        /// <summary>
        /// Returns true only for damage aimed at a hero, the only actions this card's trigger can
        /// change.
        /// </summary>
        public override bool CanOrderAffectOutcome(GameAction action)
        {
            return (action is DealDamageAction && (action as DealDamageAction).Target.IsHero);
        }
    }
}
