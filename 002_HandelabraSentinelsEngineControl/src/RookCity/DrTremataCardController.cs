/*
 * Sets the base good-guy behavior to reveal from the environment deck, then registers the shared
 * triggers.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public class DrTremataCardController : GoodGuyCardController
	{
		public DrTremataCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}		

		public override void AddTriggers()
		{
			DeckDefinition.DeckKind deckToManipulate = DeckDefinition.DeckKind.Environment;
			this.DeckToManipulate = deckToManipulate;
			base.AddTriggers();
		}
	}
}
