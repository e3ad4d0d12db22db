/*
 * Narrows the defeat-all-villains achievement to challenge games by adding that test to the base
 * achievability check, and inherits everything else.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_DefeatAllChallengeAchievementController : Base_DefeatAllVillainsAchievementController
    {
        public Base_DefeatAllChallengeAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override bool IsAchievable
        {
            get
            {
                // Advanced mode plays no part here, so advanced challenge games qualify too.
                return (base.IsAchievable && this.GameController.Game.IsChallenge);
            }
        }
    }
}
