/*
 * Once a card has made a turn taker skip a phase, shows a timed prompt naming the card, the turn
 * taker and the phase, and holds the game until the prompt's time is up.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
	/// <summary>
	/// Announces a phase prevented by a card.
	/// </summary>
	public class UIPreventPhaseAction : UIGameAction
	{
		public override bool ImplementsDidPerformAction
		{
			get { return true; }
		}

		public override IEnumerator DidPerformAction()
		{
			PreventPhaseAction action = gameAction as PreventPhaseAction;
			// Without a source card, or a phase with its turn taker, there is nothing to name, so
			// no prompt is shown.
			if (action.IsSuccessful && action.CardSource != null && action.CardSource.Card != null && action.TurnPhase != null && action.TurnPhase.TurnTaker != null)
			{
				string msg = string.Format("{0} caused {1} to skip their {2} phase.", action.CardSource.Card.Title, action.TurnPhase.TurnTaker.Name, action.TurnPhase.FriendlyPhaseName);
				yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(msg, GameConstants.PromptDuration));
			}
		}
	}
}
