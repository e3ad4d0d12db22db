/*
 * A mode card for this hero. Through the base mode class it names the draw phase as the phase to
 * increase. While its triggers are active, this hero cannot play cards or use powers, and damage
 * to the character card is reduced by 1.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class RechargeModeCardController : ModeCardController
	{
		public RechargeModeCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			PhaseToIncrease = Phase.DrawCard;
		}
		
		public override void AddTriggers()
		{
			base.AddTriggers();
			
			//it cannot play cards
			CannotPlayCards((TurnTakerController ttc) => ttc == this.HeroTurnTakerController);
			CannotUsePowers((TurnTakerController ttc) => ttc == HeroTurnTakerController);
			
			AddReduceDamageTrigger(c => c == CharacterCard, 1);
		}
	}
}
