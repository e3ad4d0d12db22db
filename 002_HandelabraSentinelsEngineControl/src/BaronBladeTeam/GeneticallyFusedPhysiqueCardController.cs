/*
 * Reduces damage dealt to this turn taker's character card by 1 and, at the end of its owner's
 * turn, gives that character card 2 HP. Both effects target CharacterCard, not this card. For
 * example, 3 incoming damage becomes 2.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class GeneticallyFusedPhysiqueCardController : CardController
    {
        public GeneticallyFusedPhysiqueCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddReduceDamageTrigger((Card c) => c == this.CharacterCard, 1);
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.GainHP(this.CharacterCard, 2), TriggerType.GainHP);
        }
    }
}
