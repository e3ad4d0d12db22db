/*
 * A game action that carries an incremental achievement controller and a total progress value. Its
 * success step changes no game state; it only yields once so the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class IncrementAchievementAction : GameAction
    {
        /// <summary>
        /// Public fields, so whatever holds the action can read the controller and progress
        /// directly.
        /// </summary>
        public IncrementalAchievementController AchievementController;
        public double TotalProgress;

        public IncrementAchievementAction(GameController gameController, IncrementalAchievementController achievement, double totalProgress)
            : base(gameController)
        {
            AchievementController = achievement;
            TotalProgress = totalProgress;
        }
        
        protected override IEnumerator DoActionOnSuccess()
        {
            yield return null;
        }

    }
}
