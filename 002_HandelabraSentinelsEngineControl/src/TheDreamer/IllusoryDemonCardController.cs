using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
    public class IllusoryDemonCardController : CardController
    {
        public IllusoryDemonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            //At the end of your turn, this card deals the non-villain target with the highest HP H infernal damage.
            base.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.HighestHP, this.H, DamageType.Infernal);

            //When this card is destroyed, destroy a hero Ongoing card.
            base.AddWhenDestroyedTrigger((DestroyCardAction a) => this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsOngoing, "hero ongoing"), false), TriggerType.DestroyCard);
        }
    }
}
