/*
 * A mode card that adds an extra use-power action, stops this hero from playing and drawing cards,
 * and increases damage dealt by this hero's character card by 1.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class TurretModeCardController : ModeCardController
    {
        public TurretModeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            PhaseToIncrease = Phase.UsePower;
        }

        public override void AddTriggers()
        {
            // Calling base first keeps the start-of-turn destroy trigger and the extra-phase
            // trigger from ModeCardController.
            base.AddTriggers();
            CannotPlayCards((TurnTakerController ttc) => ttc == HeroTurnTakerController);
            CannotDrawCards((TurnTakerController ttc) => ttc == HeroTurnTakerController);
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(CharacterCard), 1);
        }
    }
}
