using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
    public class GrotesqueArachnoidCardController : CardController
    {
        public GrotesqueArachnoidCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Up to H - 1 targets are hit, so with 3 heroes the two highest-HP non-villain targets
            // each take 2; the display uses the same count.
            base.SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, this.H - 1);
        }

        public override void AddTriggers()
        {
            //At the end of your turn, this card deals non-villain targets with the highest HP 2 toxic damage.
            base.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.HighestHP, 2, DamageType.Toxic, false, false, 1, this.H - 1);
        }
    }
}
