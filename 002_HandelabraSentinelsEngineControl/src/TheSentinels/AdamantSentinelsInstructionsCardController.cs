/*
 * A variant instructions card controller that adds nothing of its own. All its behavior comes from
 * TheSentinelsInstructionsCardController, which receives the card and the turn taker controller.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	// A custom version of the instructions/wallpaper card.
    public class AdamantSentinelsInstructionsCardController : TheSentinelsInstructionsCardController
    {
        public AdamantSentinelsInstructionsCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
        {
		}
    }
}
