/*
 * While in play, damage dealt by the villain character card cannot be reduced. Damage dealt to
 * that character card is reduced by 1.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class ObviousFutilityCardController : CardController
    {
        public ObviousFutilityCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard));
            base.AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
        }

    }
}
