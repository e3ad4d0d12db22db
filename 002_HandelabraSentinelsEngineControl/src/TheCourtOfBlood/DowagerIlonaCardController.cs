/*
 * The card takes 1 extra radiant damage and heals any vampire card by 2 HP after it damages a
 * character card.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class DowagerIlonaCardController : CardController
	{
		public DowagerIlonaCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
			// DidDealDamage excludes hits reduced to nothing, so prevented damage gives no
			// healing.
			Func <DealDamageAction, bool> attackByVampire = (DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsVampire && dd.Target.IsCharacter && dd.DidDealDamage;
			// Runs After the damage, and the heal goes to the vampire source, not to the damaged
			// target.
			AddTrigger((DealDamageAction dd) => attackByVampire(dd), (DealDamageAction dd) => GainHP(dd.DamageSource.Card, 2), TriggerType.GainHP, TriggerTiming.After);
		}
	}
}
