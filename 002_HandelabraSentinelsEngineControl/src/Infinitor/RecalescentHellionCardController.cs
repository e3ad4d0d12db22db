using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Infinitor
{
    /// <summary>
    /// A manifestation minion that hits the two highest-HP hero targets for 3 fire damage each.
    /// </summary>
    public class RecalescentHellionCardController : CardController
    {
        public RecalescentHellionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }
        public override void AddTriggers()
        {
            // At the end of the villain turn, deal the 2 hero targets with the highest HP 3 fire damage.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (p) => DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, 3, DamageType.Fire, numberOfTargets: 2), TriggerType.DealDamage);
        }
    }
}
