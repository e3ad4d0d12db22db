/*
 * Makes this hero's character card immune to any damage whose source is an environment card,
 * through one trigger registered with the card's triggers.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class DangerSenseCardController : CardController
	{
		public DangerSenseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == CharacterCard && dealDamage.DamageSource.IsEnvironmentCard);
		}
	}
}
