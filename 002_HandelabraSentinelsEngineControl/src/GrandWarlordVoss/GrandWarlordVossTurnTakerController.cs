/*
 * Turn taker controller whose game setup first announces and logs a minion count, then puts minion
 * cards from the deck into play and shuffles the deck through PutCardsIntoPlay_ShuffleDeck.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class GrandWarlordVossTurnTakerController : TurnTakerController
	{
		
		public GrandWarlordVossTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
		{
		}

		// At the start of the game, put H minion cards from the villain deck into play, then shuffle the deck.
		public override IEnumerator StartGame()
		{
			// The announcement is sent and awaited first, so players see it before any minion
			// enters play.
			IEnumerator message = this.GameController.SendMessageAction("Grand Warlord Voss plays " + GameController.Game.H + " minions!", Priority.Medium, null, null, false);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(message);
			}
			else
			{
				this.GameController.ExhaustCoroutine(message);
				yield return null;
			}
			Log.Debug("Grand Warlord Voss plays " + GameController.Game.H + " minions!");
			IEnumerator coroutine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsMinion, (Func<string>)null, true, false, null, null), H);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
				// The Unity path ends here; the other path yields one null before reaching the
				// final yield break.
				yield break;
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
