/*
 * A bounty card that goes next to a non-hero target and adds 1 to all damage dealt to any bounty
 * target from any source. It destroys itself when the card it is next to leaves play.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class ByAnyMeansCardController : BountyCardController
    {
        public ByAnyMeansCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets");
        }

        public override void AddTriggers()
        {
            // The source is not checked. Example: a 2-damage hit on a bounty target becomes 3.
            AddIncreaseDamageTrigger((DealDamageAction dd) => IsBountyTarget(dd.Target), 1);
            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }
    }
}
