using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class PricklyCactusCardController : CardController
	{
		
		public PricklyCactusCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// When a non-environment source deals melee damage to an environment target, this card deals 2 melee damage back.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dealDamage) => !dealDamage.DamageSource.IsEnvironment && dealDamage.DamageType == DamageType.Melee && dealDamage.Target.IsEnvironment;
			// The card itself deals the retaliation, so the 2 melee comes from this cactus
			// whatever environment target was struck.
			AddCounterDamageTrigger(criteria, () => Card, () => Card, false, 2, DamageType.Melee, null, true);
		}
	}
}
