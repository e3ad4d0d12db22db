/*
 * Villain team character card controller that adds nothing to
 * CharacterCardWithIncapacitationController; the constructor only forwards its arguments.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class VillainTeamCharacterCardController : CharacterCardWithIncapacitationController
    {
        public VillainTeamCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
    }
}
