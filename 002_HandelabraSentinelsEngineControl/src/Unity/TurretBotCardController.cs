/*
 * Mechanical golem with no Play effect. At the start of its turn it deals 3 projectile damage to
 * one selected target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class TurretBotCardController : MechanicalGolemCardController
    {
        public TurretBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // The target filter accepts every card, so the choice is left to selection. The amount
            // is a fixed 3.
            AddDealDamageAtStartOfTurnTrigger(TurnTaker, Card, (Card c) => true, TargetType.SelectTarget, 3, DamageType.Projectile, false, false, 1, 1, null, null);
        }
	}
}
