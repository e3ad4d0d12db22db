/*
 * When played, reveals cards from the top of the environment deck until H - 1 catastrophe cards
 * have turned up. Those catastrophes are put into play and the other revealed cards are discarded.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
	public class UnnaturalDisasterCardController : CardController
	{
		public UnnaturalDisasterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			//"Reveal cards from the top of the environment deck until H - 1 catastrophe cards total are revealed..."
			IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, H - 1, new LinqCardCriteria((Card c) => c.IsCatastrophe, "catastrophe", useCardsSuffix: true), true);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			yield break;
		}
	}
}
