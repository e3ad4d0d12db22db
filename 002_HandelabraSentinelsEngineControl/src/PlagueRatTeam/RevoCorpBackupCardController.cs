/*
 * When played, reveals cards from this turn taker's own deck, puts handler cards into play and
 * discards the rest of the revealed cards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class RevoCorpBackupCardController : CardController
	{
		public RevoCorpBackupCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Handler cards are the only ones put into play, and 2 is passed as the count.
			IEnumerator coroutine = base.RevealCards_PutSomeIntoPlay_DiscardRemaining(base.TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsHandler, "handler"), true, null, null, null, false, 2);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}		

	}
}
