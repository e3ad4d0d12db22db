/*
 * Reduces each damage to the villain character card by 1. Damage of 5 or more aimed at it is
 * prevented, and this card is destroyed instead.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Chokepoint
{
    public class AugmentedEnergyFieldCardController : CardController
    {
        public AugmentedEnergyFieldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
            // The threshold is inclusive, so an amount of 5 is prevented and costs this card,
            // while an amount of 4 is not.
            base.AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard && dd.Amount >= 5, (DealDamageAction dd) => DestroyCard(Card, false, null, null, null, null, null, null), new[] { TriggerType.DestroyCard });
        }
    }
}
