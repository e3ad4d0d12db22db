using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class ForcedDeploymentCardController : CardController
	{
		
		public ForcedDeploymentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// When this card is destroyed, play the minions from the trash.
			this.AddWhenDestroyedTrigger(this.DestroyResponse, new TriggerType[]
			{
				TriggerType.PlayCard
			});
			// At the start of this deck's turn, destroy this card.

			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyThisCardResponse), TriggerType.DestroyCard);

		}

		// Play the minion cards from the trash.
		private IEnumerator DestroyResponse(DestroyCardAction destroy)
		{
			// Plays every minion in the trash, not only one. An empty trash plays nothing.
			IEnumerator coroutine = this.PlayCardsFromLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsMinion, "minion", true, false, null, null), true, true, null);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;;

		}
	}
}
