/*
 * While in play, reduces damage dealt to the character card by 1 through one reduce-damage
 * trigger.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class OtherworldlyResilienceCardController : CardController
    {
        public OtherworldlyResilienceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Only the character card qualifies. Other hero targets get no reduction.
            this.AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
        }
    }
}
