/*
 * Villain target that deals 2 sonic damage to each non-villain target entering play. At the end of
 * its owner's turn, it also deals 2 sonic damage to a hero target ranked by highest HP.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class SsdariTheBloodyCardController : CardController
    {
        public SsdariTheBloodyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(2, 1);
        }

        public override void AddTriggers()
        {
            AddTargetEntersPlayTrigger((Card c) => !c.IsVillain, (Card c) => DealDamage(this.Card, c, 2, DamageType.Sonic), TriggerType.DealDamage, TriggerTiming.After);
            // The leading 2 is the same ranking the constructor's special string uses, so the
            // display and the damage agree on which target is meant.
            base.AddEndOfTurnTrigger(tt => tt == this.TurnTaker, (PhaseChangeAction p) => DealDamageToHighestHP(this.Card, 2, (Card c) => c.IsHero, 2, DamageType.Sonic), TriggerType.DealDamage);

        }
    }
}
