using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class LeadFromTheFrontCardController : CardController
	{
        public LeadFromTheFrontCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Damage that villain targets would deal to other hero targets may be redirected to {LegacyCharacter}.
			AddRedirectDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target.IsHero && dealDamage.Target != CharacterCard && IsVillain(dealDamage.DamageSource.Card), () => CharacterCard, true);
		}
	}
}
