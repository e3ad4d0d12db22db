/*
 * When the action is performed, awards the achievement whose identifier the action's achievement
 * controller holds, logging that identifier as a warning first. It does not consult the action's
 * success flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
	public class UIUnlockAchievementAction : UIGameAction
	{
		public override bool ImplementsDidPerformAction
		{
			get { return true; }
		}

		public override IEnumerator DidPerformAction()
		{
			UnlockAchievementAction action = gameAction as UnlockAchievementAction;

			Debug.LogWarning("Awarding achievement: " + action.AchievementController.Achievement.Identifier);
			AchievementHelper.AwardAchievement(action.AchievementController.Achievement.Identifier, false);

			yield return null;
		}
	}
}
