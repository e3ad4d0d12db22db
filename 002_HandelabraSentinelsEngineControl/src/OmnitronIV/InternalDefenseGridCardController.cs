/*
 * Registers two triggers. At the end of its turn taker's turn, this card deals energy damage to
 * non-device targets. Whenever a non-device target enters play, this card deals that target 1
 * energy damage.
 */
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class InternalDefenseGridCardController : CardController
    {
        public InternalDefenseGridCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsDevice, TargetType.All, 2, DamageType.Energy, false, false, 1, 1, null, null);
            AddTargetEntersPlayTrigger((Card c) => !c.IsDevice, (Card c) => DealDamage(Card, c, 1, DamageType.Energy, false, false, false, null, null, null), TriggerType.DealDamage, TriggerTiming.After, false, false);
        }
    }
}
