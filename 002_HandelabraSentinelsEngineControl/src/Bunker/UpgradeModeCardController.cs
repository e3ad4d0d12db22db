/*
 * A mode card that adds an extra play-card action while stopping this hero from using powers.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class UpgradeModeCardController : ModeCardController
    {
        public UpgradeModeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            PhaseToIncrease = Phase.PlayCard;
        }

        public override void AddTriggers()
        {
            // Keeps the base mode triggers, including the extra play trigger, before adding the
            // power lock.
            base.AddTriggers();
            CannotUsePowers((TurnTakerController ttc) => ttc == HeroTurnTakerController);
        }
    }
}
