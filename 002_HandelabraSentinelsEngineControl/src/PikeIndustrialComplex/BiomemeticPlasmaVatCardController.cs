/*
 * Card controller whose triggers do all the work. At the end of its own turn taker's turn,
 * DecisionMaker has cards gain 1 HP under a criterion that accepts every card. Damage to any card
 * is reduced by 1. Playing the card adds nothing.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PikeIndustrialComplex
{
    public class BiomemeticPlasmaVatCardController : CardController
    {
        public BiomemeticPlasmaVatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((tt) => tt == base.TurnTaker, (PhaseChangeAction a) => GainHP(DecisionMaker, (Card c) => true, 1), TriggerType.GainHP);
            AddReduceDamageTrigger((Card dd) => true, 1);

        }

        public override IEnumerator Play()
        {
            yield return null;
        }
    }
}
