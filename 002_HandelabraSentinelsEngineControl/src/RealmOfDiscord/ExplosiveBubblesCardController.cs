/*
 * At the end of its owner's turn, this card deals 2 energy damage to the highest-HP
 * non-environment targets. The number of targets comes from the card's own current hit points.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using Handelabra;
using Handelabra.Sentinels.Engine;


namespace Handelabra.Sentinels.Engine.Controller.RealmOfDiscord
{
    public class ExplosiveBubblesCardController : CardController
    {
        public ExplosiveBubblesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The display appears only while HitPoints is above zero. A null HitPoints compares as
            // false there.
            base.SpecialStringMaker.ShowHighestHP(1, () => base.Card.HitPoints.Value, new LinqCardCriteria((Card c) => !c.IsEnvironment, "non-environment", true, false, "target", "targets"), null).Condition = () => base.Card.HitPoints > 0;
        }

        public override void AddTriggers()
        {
            // X is read when the trigger fires, so damage taken earlier in the turn lowers it. For
            // example, 5 remaining HP gives 5.
            Func<int> X = () => base.Card.HitPoints.Value;
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DealDamageToHighestHP(base.Card, 1, (Card c) => !c.IsEnvironment, (Card c) => new int?(2), DamageType.Energy, false, false, null, X, null, null, false), TriggerType.DealDamage, null);
        }
    }
}
