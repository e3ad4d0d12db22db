/*
 * Narrows the defeat-all-villains achievement to games that are both advanced and challenge, and
 * takes all its other behaviour from the base controller.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_DefeatAllAdvancedChallengeAchievementController : Base_DefeatAllVillainsAchievementController
    {
        public Base_DefeatAllAdvancedChallengeAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override bool IsAchievable
        {
            get
            {
                // The base condition must still hold, and either mode flag being false makes this
                // false.
                return (base.IsAchievable && this.GameController.Game.IsAdvanced && this.GameController.Game.IsChallenge);
            }
        }
    }
}
