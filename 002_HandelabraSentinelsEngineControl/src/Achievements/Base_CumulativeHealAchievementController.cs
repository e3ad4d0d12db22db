/*
 * Tracks healing on heroes toward a cumulative goal. Each GainHPAction on a hero that actually
 * restored HP reports a share of progress, and any other action reports nothing.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_CumulativeHealAchievementController : IncrementalAchievementController
    {
        private const int TargetAmount = 200;

        public Base_CumulativeHealAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override double? CheckForIncrement(GameAction gameAction)
        {
            if (gameAction is GainHPAction)
            {
                GainHPAction gainHPAction = gameAction as GainHPAction;
                if (gainHPAction.AmountActuallyGained > 0 && gainHPAction.HpGainer.IsHero)
                {
                    // Progress is a percentage of TargetAmount, so healing 10 HP passes 100.0 * 10
                    // / 200 = 5.0, and 200 HP in total adds up to 100.
                    return IncrementProgress(100.0 * gainHPAction.AmountActuallyGained / TargetAmount);
                }
            }

            return null;
        }
    }
}
