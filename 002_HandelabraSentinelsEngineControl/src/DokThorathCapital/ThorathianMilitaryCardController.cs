/*
 * Damage dealt to this card is reduced by 1. At the end of its owner's turn, it deals 2 energy
 * damage to each non-Thorathian target.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class ThorathianMilitaryCardController : CardController
    {
        public ThorathianMilitaryCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger(c => c == Card, 1);

            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, p => DealDamage(Card, c => !c.IsThorathian, 2, DamageType.Energy), TriggerType.DealDamage);
        }
    }
}
