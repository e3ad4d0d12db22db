/*
 * Handles a click on a decision list's None button by declining every listed decision, then hides
 * the topmost decision list. Outside a multiplayer room it skips select-type decisions and answers
 * no to yes/no ones directly. In a room it sends the matching skip or answer through
 * MultiplayerManager instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.View
{
    public class UIDecisionNone : MonoBehaviour
    {
        /// <summary>
        /// ShowDecisions sets this to the whole group; it must be assigned before the first click.
        /// </summary>
        [NonSerialized]
        public IEnumerable<UIDecisionPresentation> Presentations;

        private void OnClick()
        {
            foreach (var presentation in Presentations)
            {
                IDecision decision = presentation.Decision;
                if (!MultiplayerManager.IsInRoom)
                {
                    // Offline, decisions of any other type are left untouched, though the list is
                    // still hidden.
                    if ((decision is SelectCardsDecision || decision is SelectCardDecision || decision is SelectFunctionDecision || decision is SelectTurnTakerDecision))
                    {
                        decision.Skip();
                    }
                    else if (decision is YesNoDecision)
                    {
                        (decision as YesNoDecision).Answer = false;
                    }
                }
                else
                {
                    bool autoDecide = presentation.AllowedToMakeDecisionUnilaterally;
                    bool unilateral = presentation.IsUnilateralDecisionForAnotherPlayer;
                    int? answerIndex = null;
                    bool isSkip = false;
                    bool isRandomDecision = false;
                    if (decision is SelectCardsDecision || decision is SelectCardDecision || decision is SelectFunctionDecision || decision is SelectTurnTakerDecision)
                    {
                        isSkip = true;
                    }
                    else if (decision is YesNoDecision)
                    {
                        // In a room a yes/no decision is declined as answer index 0; other
                        // non-select types are sent with no index and no skip flag.
                        answerIndex = 0;
                    }
                    MultiplayerManager.SendDecisionAnswer(decision.DecisionIdentifier, !autoDecide, answerIndex, isRandomDecision, isSkip, autoDecide, unilateral);
                }
            }
            UIGameView.Instance.HideTopDecisionList();
        }
    }
}
