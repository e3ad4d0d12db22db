using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Stops all power use until a player pays a discard to destroy it at the environment turn
	/// start.
	/// </summary>
	public class PaparazziOnTheSceneCardController : CardController
	{
		public PaparazziOnTheSceneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// Prevent hero characters from using powers.
			CannotUsePowers((TurnTakerController hero) => true);

			// At the start of the environment turn, each player may discard 1 card to destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EachPlayerMayDiscardOneCardToDestroyThisCardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
		}

		public override IEnumerator Play()
		{
			
			yield return null;
		}
	}
}
