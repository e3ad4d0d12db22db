/*
 * Card controller whose two standing triggers adjust damage: fire damage to gunmen drops by 2 and
 * lightning damage rises by 1.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class WaterTroughCardController : CardController
	{
		
		public WaterTroughCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		public override void AddTriggers()
		{
			// Fire damage dealt to gunmen is reduced by 2.
			this.AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Fire, 2, null, (Card c) => c.IsGunman);
			// Damage dealt by lightning is increased by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageType == DamageType.Lightning;
			// Only DamageType is checked, so lightning damage gains 1 whatever its source or
			// target.
			this.AddIncreaseDamageTrigger(criteria, 1, null, null);
		}
	}
}
