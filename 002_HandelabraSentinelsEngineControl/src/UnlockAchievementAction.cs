/*
 * A game action that carries an achievement controller; its success step changes no game state and
 * only yields once.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class UnlockAchievementAction : GameAction
    {
        /// <summary>
        /// Public field, so holders of the action can read which achievement it carries.
        /// </summary>
        public AchievementController AchievementController;

        public UnlockAchievementAction(GameController gameController, AchievementController achievement)
            : base(gameController)
        {
            AchievementController = achievement;
        }
        
        protected override IEnumerator DoActionOnSuccess()
        {
            yield return null;
        }
    }
}
