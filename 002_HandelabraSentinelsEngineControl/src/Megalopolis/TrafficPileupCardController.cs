/*
 * Blocks card draws while this environment card is in play. It does nothing when it enters play.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	public class TrafficPileupCardController : CardController
	{
		public TrafficPileupCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		/// <summary>
		/// The predicate returns true for every controller it is given.
		/// </summary>
		public override void AddTriggers()
		{
			// Prevent all heroes from drawing cards.
			CannotDrawCards((TurnTakerController hero) => true);
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

	}
}
