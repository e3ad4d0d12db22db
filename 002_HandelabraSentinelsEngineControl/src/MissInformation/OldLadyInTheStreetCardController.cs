/*
 * At the end of its owner's turn, this card deals 2 cold damage to hero targets picked by lowest
 * HP, using the same 1 and H-2 values that the constructor passes to the display.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class OldLadyInTheStreetCardController : CardController
    {
        public OldLadyInTheStreetCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, H-2);
        }

        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.LowestHP, 2, DamageType.Cold, false, false, 1, H-2);
        }
    }
}
