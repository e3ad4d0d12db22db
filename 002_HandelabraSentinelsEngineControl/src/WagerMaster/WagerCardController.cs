/*
 * Abstract base with no members of its own; AnUnwiseWager and BreakingTheRules derive from it
 * instead of directly from CardController.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public abstract class WagerCardController : CardController
    {
        public WagerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
    }
}
