using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Minion that picks off weak non-villain targets and chains extra damage when it destroys one.
    /// </summary>
    public class SoulslayerPerithCardController : CardController
    {

        public SoulslayerPerithCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNonVillainTargetWithLowestHP();
        }

        public override void AddTriggers()
        {
            // At the end of this card's turn, this card deals the non-Villain target with the lowest HP 2 Infernal damage.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsVillain, TargetType.LowestHP, 2, DamageType.Infernal);
            // Whenever this card destroys a target, it deals all non-Villain targets 2 infernal damage.
            AddTrigger((DestroyCardAction d) => d.WasCardDestroyed && d.CardToDestroy.Card.IsTarget && d.CardSource != null && d.CardSource.Card == Card, d => DealDamage(Card, (Card c) => !c.IsVillain, 2, DamageType.Infernal), TriggerType.DealDamage, TriggerTiming.After);
        }
    }
}
