using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
    public class GraniteOniCardController : CardController
    {
        public GraniteOniCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNonVillainTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //"Reduce damage dealt to this Projection by 1.",
            base.AddReduceDamageTrigger((Card c) => c == Card, 1);

            //At the end of your turn, this card deals the non-villain target with the lowest HP 2 melee damage.
            base.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.LowestHP, 2, DamageType.Melee);
        }
    }
}
