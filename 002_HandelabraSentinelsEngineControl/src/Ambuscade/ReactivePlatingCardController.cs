/*
 * While this card is in play, damage to the character card and to this card is reduced by 1, and
 * damage dealt to the character card sets off a 2 energy counter-damage trigger.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class ReactivePlatingCardController : CardController
    {
        public ReactivePlatingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddReduceDamageTrigger((Card c) => c == this.CharacterCard || c == this.Card, 1);
            AddCounterDamageTrigger((DealDamageAction dd) => dd.Target == this.CharacterCard, () => this.CharacterCard, () => base.Card, true, 2, DamageType.Energy, null, true);
        }
    }
}
