/*
 * At the end of its owner's turn, this card deals 2 melee damage to each target that is not a
 * minion.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class GeneBoundRavagersCardController : CardController
    {
        public GeneBoundRavagersCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, p => DealDamage(Card, c => !c.IsMinion, 2, DamageType.Melee), TriggerType.DealDamage);
        }
    }
}
