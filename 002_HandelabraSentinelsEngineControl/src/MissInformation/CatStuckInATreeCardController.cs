/*
 * At the end of its owner's turn, this card deals 3 melee damage to hero targets picked by highest
 * HP. It passes the same 1 and H-2 values to the damage trigger and to the constructor's display,
 * so the targets shown ahead of time match the ones hit.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class CatStuckInATreeCardController : CardController
    {
        public CatStuckInATreeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, H-2);
        }

        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.HighestHP, 3, DamageType.Melee, false, false, 1, H-2);
        }
    }
}
