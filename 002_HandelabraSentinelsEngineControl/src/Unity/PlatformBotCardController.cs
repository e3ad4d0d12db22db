/*
 * Mechanical golem card whose Play does nothing. It takes 1 less damage and, at the end of its
 * turn, deals 3 energy damage to one selected target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class PlatformBotCardController : MechanicalGolemCardController
    {
        public PlatformBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // The reduction applies only when the damaged card is this card itself.
            AddReduceDamageTrigger((Card c) => c == Card, 1);
            // The target filter accepts every card, so any target may be chosen. The amount is a
            // fixed 3.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => true, TargetType.SelectTarget, 3, DamageType.Energy, false, false, 1, 1, null, null);
        }
	}
}
