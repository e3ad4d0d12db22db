/*
 * Unlocks on a hero victory when every hero character card is in play, face up and at its maximum
 * HP. It compares the number of such cards with the number of all hero character cards found.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_WinFullHPAchievementController : AchievementController
    {
        public Base_WinFullHPAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        public override bool CheckForUnlock(GameAction gameAction)
        {
            bool game_over = gameAction is GameOverAction;
            GameOverAction gameOverAction = gameAction as GameOverAction;
            bool success = game_over && gameAction.IsSuccessful;
            bool hero_win = game_over && gameOverAction.ResultIsVictory;
            if (game_over && success && hero_win)
            {
                var uninjured = from c in GameController.FindCardsWhere(c => c.IsHeroCharacterCard, true)
                                where c.IsInPlayAndHasGameText && c.IsFlipped == false && c.HitPoints == c.MaximumHitPoints
                                select c;

                // Any flipped, out-of-play or injured hero character card makes the counts differ,
                // for example 3 uninjured out of 4, and the unlock is skipped. With no hero
                // character cards at all, both counts are 0 and it unlocks.
                if (uninjured.Count() == this.GameController.FindCardsWhere(c => c.IsHeroCharacterCard, true).Count())
                {
                    HasBeenUnlocked = true;
                }
            }
            return HasBeenUnlocked;
        }
    }
}
