/*
 * Implements a card whose triggers raise damage dealt by villain targets by 1 and lower damage
 * dealt to Projections by 1.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	public class DarkHeroCardController : CardController
	{
        public DarkHeroCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

	    public override void AddTriggers()
        {
            // The source must be both a villain and a target, so damage from a villain card that
            // is not a target is not increased.
            Func<DealDamageAction, bool> damageCriteria = (DealDamageAction dd) => dd.DamageSource.IsVillain && dd.DamageSource.IsTarget;

            //"Increase damage dealt by villain targets by 1."
            this.AddIncreaseDamageTrigger(damageCriteria, 1);

            //"Reduce damage dealt to Projections by 1.",
            this.AddReduceDamageTrigger((Card c) => c.IsProjection, 1);
        }
	}
}
