/*
 * Registers one standing trigger that reduces damage dealt to this controller's hero character
 * card by 1.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    public class TaMokoCardController : CardController
    {
        public TaMokoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The lambda matches only the character card itself, so other targets are unaffected.
            AddReduceDamageTrigger((Card c) => c == this.CharacterCard, 1);
        }
    }
}
