/*
 * At the end of its owner's turn, this card deals 2 lightning damage to each target that is not a
 * civilian.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class FreedomFightersCardController : CardController
    {
        public FreedomFightersCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, p => DealDamage(Card, c => !c.IsCivilian, 2, DamageType.Lightning), TriggerType.DealDamage);
        }
    }
}
