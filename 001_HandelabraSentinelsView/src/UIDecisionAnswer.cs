/*
 * Links an answer button to a decision presentation and an answer index. It turns clicks into
 * choosing, skipping or auto-deciding that decision. Offline this acts directly on the decision,
 * and in a multiplayer room the answer is sent through MultiplayerManager instead. Select-only
 * answers raise OnSelected rather than choosing. While in a room, Update refreshes the vote marker
 * every frame from the players voting for this answer.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
	public class UIDecisionAnswer : MonoBehaviour
	{
		#region Fields

		public UIDecisionPresentation DecisionPresentation;

		/// <summary>
		/// Per Choose, an index of 0 or more picks that option, -1 skips an optional decision and
		/// -2 asks for auto-decide.
		/// </summary>
		public int AnswerIndex;

		public bool AllowClick;

		public bool AllowDragDrop;

		public bool AllowSelect;

		public bool IsConfirmation;

		public UIVoteMarker VoteMarker;

		public bool SupportDoubleClick = true;

		/// <summary>
		/// Raised instead of Choose when AllowClick is false and AllowSelect is true.
		/// </summary>
		public event Action<UIDecisionAnswer> OnSelected;
		#endregion

		#region Methods
		private void Update()
        {
			if (VoteMarker != null && MultiplayerManager.IsInRoom)
            {
				IEnumerable<ExitGames.Client.Photon.LoadBalancing.Player> players = MultiplayerManager.Instance.DecisionManager.GetPlayersVotingForAnswer(this);
				// The player icon is shown only when someone decides alone, either this player or
				// another.
				bool showPlayerIcon = DecisionPresentation.AllowedToMakeDecisionUnilaterally || DecisionPresentation.IsUnilateralDecisionForAnotherPlayer;

				VoteMarker.ShowVotesForPlayers(
					players.Where(p => !MultiplayerManager.IsAfk(p)),  // AFK players don't vote
					showPlayerIcon
					);
			}
        }

		//Cleanup.
		private void Destroy()
		{
			if (VoteMarker != null)
            {
				VoteMarker.gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Raises the click action event.
		/// </summary>
		public void OnClick()
		{
			// Only touch IDs -1 and -100, or the touch control scheme, are acted on. With -100 the
			// delay is skipped and the answer is handled at once.
			if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -100 || UICamera.currentScheme == UICamera.ControlScheme.Touch)
			{
				if (SupportDoubleClick && UICamera.currentTouchID != -100)
				{
					DebugLogger.Log("UIDecisionAnswer OnClick()");
					//We need to delay just in case it's a double-click
					StartCoroutine("SingleClick");
				}
				else if (AllowClick)
				{
					EffectsHelper.PlaySelectEffect();
					Choose(IsConfirmation ? DecisionAnswerInteraction.Confirm : DecisionAnswerInteraction.Click);
				}
				else if (AllowSelect)
				{
					if (OnSelected != null)
					{
						OnSelected(this);
					}
				}
			}
		}

		private IEnumerator SingleClick()
		{
			// After GameConstants.SingleClickDelay, the same click-or-select dispatch as the
			// direct path runs. It logs a warning if neither is allowed.
			yield return new WaitForSeconds(GameConstants.SingleClickDelay);

			if (AllowClick)
			{
				EffectsHelper.PlaySelectEffect();
				Choose(IsConfirmation ? DecisionAnswerInteraction.Confirm : DecisionAnswerInteraction.Click);
			}
			else if (AllowSelect)
			{
				if (OnSelected != null)
				{
					OnSelected(this);
				}
			}
			else
			{
				Debug.LogWarning("Click not allowed for this decision.");
			}
		}

		//Perform the default action on the carrier.
		public void Choose(DecisionAnswerInteraction interaction)
        {
			// The tutorial is told about the answer even when the decision is already completed.
			if (UIGameView.Instance.IsTutorialMode)
            {
				UIGameView.Instance.TutorialPanel.DecisionCompleted(DecisionPresentation);
            }
			

			if (!DecisionPresentation.Decision.Completed)
			{
				if(!MultiplayerManager.IsInRoom)
                {
					Analytics.LogDecisionAnswered(this, interaction);

					// Negative indexes other than -1 and -2, or -1 and -2 when the decision
					// disallows them, only log and leave the decision open.
					if (AnswerIndex >= 0)
					{
						DecisionPresentation.Decision.ChooseIndex(AnswerIndex);
					}
					else if (DecisionPresentation.Decision.IsOptional && AnswerIndex == -1)
					{
						DecisionPresentation.Decision.Skip();
					}
					else if (DecisionPresentation.Decision.AllowAutoDecide && AnswerIndex == -2)
					{
						DecisionPresentation.Decision.AutoDecide();
					}
					else if (AnswerIndex == -1)
					{
						Debug.LogWarning("Answer index " + AnswerIndex + " given for a decision that cannot be skipped.");
					}
					else if (AnswerIndex == -2)
					{
						Debug.LogWarning("Answer index " + AnswerIndex + " given for a decision that cannot auto-decide.");
					}
					else
					{
						Debug.Log("Anwer index " + AnswerIndex + " given, which is invalid.");
					}
				}
				else
                {
					// Clear player afk state since they answered a decision
					MultiplayerManager.ClearAfk();

					// Hide the timer
					UIGameView.Instance.StopDecisionTimer();

					// In a room, the flags sent are derived here: autoDecide needs both -2 and
					// AllowAutoDecide, and optionalDecision needs both -1 and IsOptional.
					bool isUnilateralDecisionForMe = DecisionPresentation.AllowedToMakeDecisionUnilaterally;
					bool isUnilateralDecisionForAnotherPlayer = DecisionPresentation.IsUnilateralDecisionForAnotherPlayer;

					bool autoDecide = (AnswerIndex == -2 && DecisionPresentation.Decision.AllowAutoDecide);
					bool optionalDecision = (AnswerIndex == -1 && DecisionPresentation.Decision.IsOptional);

					MultiplayerManager.SendDecisionAnswer(DecisionPresentation.Decision.DecisionIdentifier, !isUnilateralDecisionForMe, AnswerIndex, autoDecide, optionalDecision, isUnilateralDecisionForMe, isUnilateralDecisionForAnotherPlayer);
                }
				
			}
		}
		#endregion
	}
}
