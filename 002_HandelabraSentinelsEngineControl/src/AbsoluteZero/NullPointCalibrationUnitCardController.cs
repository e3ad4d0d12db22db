/*
 * Turns cold damage aimed at the hero's character card into healing.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
	public class NullPointCalibrationUnitCardController : CardController
	{
		public NullPointCalibrationUnitCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// The damage is prevented and the hero gains HP equal to its amount, so 3 cold damage
			// becomes 3 HP gained.
			AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.DamageType == DamageType.Cold, (DealDamageAction dd) => GainHP(this.CharacterCard, dd.Amount), new[] { TriggerType.GainHP });
		}
	}
}
