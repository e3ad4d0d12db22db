using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Blocks hero card plays until a player pays a discard at the environment turn start.
	/// </summary>
	public class HostageSituationCardController : CardController
	{
		public HostageSituationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// No heroes can play cards.
			CannotPlayCards((TurnTakerController turnTaker) => turnTaker != null && turnTaker.IsHero, (Card c) => c.IsHero);

			// At the start of the environment turn, each player may discard 1 card to destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EachPlayerMayDiscardOneCardToDestroyThisCardResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
		}

		public override IEnumerator Play()
		{
			yield return null;
		}
	}
}
