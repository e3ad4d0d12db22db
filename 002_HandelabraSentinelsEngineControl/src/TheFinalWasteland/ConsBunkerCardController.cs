using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.TheFinalWasteland;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	/// <summary>
	/// Environment card that heals heroes each environment turn and, at the start of the next one,
	/// either destroys itself or plays the next environment card.
	/// </summary>
	public class ConsBunkerCardController : CardController
	{
		public ConsBunkerCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
			//At the end of the environment turn, each hero regains 1 HP.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, p => base.GainHP(base.DecisionMaker, (Card c) => c.IsHero, 1, null, false, null, null), TriggerType.GainHP);

			//At the start of the environment turn, either destroy Cons Bunker or play the top card of the environment deck.
			base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyOrPlayResponse), new TriggerType[]
			{
				TriggerType.DestroyCard,
				TriggerType.PlayCard
			}, null);
		}

		//at the start of the environment turn, either destroy Cons Bunker or play the top card of the environment deck.
		private IEnumerator DestroyOrPlayResponse(PhaseChangeAction phase)
		{
			/* SECTION A - try to destroy this */
			List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
			// The destroy is optional and can be stopped, so storedResults is checked afterwards
			// rather than assuming the card left play.
			IEnumerator e = base.DestroyCard(base.Card, true, storedResults, null, null, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				// Without Unity the coroutine is run to completion here, so storedResults is
				// filled before the check below.
				base.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			/* SECTION B - if the card was not destroyed, play top card of env deck */
			if (!base.DidDestroyCard(storedResults))
			{
				// Only reached when this card survived the destroy attempt; a destroyed bunker
				// never plays a card as well.
				e = base.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null, null, null, false, null, false, false, false);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(e);
				}
				else
				{
					base.GameController.ExhaustCoroutine(e);
					yield return null;
				}
			}
			yield break;
		}
	}
}
