/*
 * Shows a prompt after a successful phase-action-count change that carries no amount to set,
 * reporting it as the source card making that turn taker skip the named phase.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Holoville.HOTween;

namespace Handelabra.Sentinels.View
{
	public class UISetPhaseActionCountAction : UIGameAction
	{
		public override bool ImplementsDidPerformAction
		{
			get { return true; }
		}

		public override IEnumerator DidPerformAction()
		{
			SetPhaseActionCountAction action = gameAction as SetPhaseActionCountAction;
			if (action.IsSuccessful)
			{
				// The message needs both the source card and the turn taker, so any missing link
				// in that chain skips the prompt instead of throwing.
				if (!action.AmountToSet.HasValue && action.CardSource != null && action.CardSource.Card != null && action.TurnPhase != null && action.TurnPhase.TurnTaker != null)
				{
					// Display a prompt.
					string msg = string.Format("{0} caused {1} to skip their {2} phase.", action.CardSource.Card.Title, action.TurnPhase.TurnTaker.Name, action.TurnPhase.FriendlyPhaseName);
					yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration(msg, GameConstants.PromptDuration));
				}
			}
		}
	}
}
