/*
 * Hero character card controller with no behaviour of its own; it inherits everything from
 * CharacterCardWithIncapacitationController and only forwards constructor arguments.
 */
using Handelabra.Sentinels.Engine.Model; 

namespace Handelabra.Sentinels.Engine.Controller
{
    public class HeroCharacterCardController : CharacterCardWithIncapacitationController
    {
        public HeroCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
    }
}
