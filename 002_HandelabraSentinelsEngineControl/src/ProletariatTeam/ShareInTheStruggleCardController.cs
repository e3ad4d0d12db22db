/*
 * When played, reveals cards from this deck until two Clone cards are found, puts those Clones
 * into play and returns the other revealed cards.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class ShareInTheStruggleCardController : CardController
	{

		public ShareInTheStruggleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// The 2 is the number of matching Clones sought; the boolean flags are passed straight
			// to the engine helper.
			IEnumerator coroutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsClone, "clone", true), 2, null, true, true, true, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}
	}
}
