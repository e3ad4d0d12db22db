/*
 * After a successful high-five action is applied, a timed prompt shows who gave whom the high
 * five, and a failed action shows nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public class UIGiveHighFiveAction: UIGameAction
    {
        public override bool ImplementsDidApplyActionChanges
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator DidApplyActionChanges()
        {
            GiveHighFiveAction action = gameAction as GiveHighFiveAction;
            if(action.IsSuccessful)
            {
                // Both names are wrapped in [i] tags, and the coroutine waits the full
                // PromptDuration.
                yield return StartCoroutine(UIGameView.Instance.ShowPromptForDuration("[i]" + action.HighFiveGiver.Name + "[/i] gave " + "[i]" + action.HighFiveReceiver.Name + "[/i] a high five!", GameConstants.PromptDuration));
            }
        }
    }
}
