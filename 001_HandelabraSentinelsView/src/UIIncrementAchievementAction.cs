/*
 * Passes an achievement increment from the engine to AchievementHelper in DidPerformAction,
 * sending the achievement identifier and the action's total progress.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    public class UIIncrementAchievementAction : UIGameAction
    {
        public override bool ImplementsDidPerformAction
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator DidPerformAction()
        {
            IncrementAchievementAction action = gameAction as IncrementAchievementAction;
            Debug.Log($"Incrementing achievement: {action.AchievementController.Achievement.Identifier} to: {action.TotalProgress}");
            // The value sent is TotalProgress, the same value logged above, and the last argument
            // is always true.
            AchievementHelper.IncrementAchievement(action.AchievementController.Achievement.Identifier, action.TotalProgress, true);
            yield return null;
        }
    }
}
