/*
 * Sets the base good-guy behavior to the villain deck, so at end of turn the player first picks an
 * active villain whose top two cards are rearranged.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public class TonyTaurusCardController : GoodGuyCardController
	{
		public TonyTaurusCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			DeckDefinition.DeckKind deckToManipulate = DeckDefinition.DeckKind.Villain;
			this.DeckToManipulate = deckToManipulate;
			base.AddTriggers();
		}
	}
}
