using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class ZombieServantCardController : CardController
    {
        public ZombieServantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the current highest-HP non-villain target on the card.
            SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //"At the end of GloomWeaver's turn {H-2} Melee damage to a non-villain target with the highest HP."
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.HighestHP, H - 2, DamageType.Melee);
        }
    }
}
