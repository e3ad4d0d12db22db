/*
 * Mechanical golem that takes 1 less damage and redirects damage meant for other hero targets onto
 * itself.
 */
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class StealthBotCardController : MechanicalGolemCardController
    {
        public StealthBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c == Card, 1);
            // The redirect skips damage already aimed at this card, so it does not redirect its
            // own damage. Only hero targets are protected.
            AddRedirectDamageTrigger((DealDamageAction dd) => dd.Target != Card && dd.Target.IsHero, () => Card, true);
        }
    }
}
