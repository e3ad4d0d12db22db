/*
 * Unlocks when the heroes win a game with exactly one hero still standing at exactly 1 HP. The
 * check runs only on a successful GameOverAction that is a victory. Every other action just
 * returns the current unlock state, which this class never clears.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_LastHeroStandingAchievementController : AchievementController
    {
        public Base_LastHeroStandingAchievementController(GameController gameController, Achievement achievement)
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
                IEnumerable<Card> character_cards = from c in GameController.FindCardsWhere(c => c.IsHeroCharacterCard, true)
                                                    select c;

                int numberOfHeroes = 0;
                int sumHP = 0;
                foreach (Card ch in character_cards)
                {
                    // Flipped or out-of-play character cards are not counted as standing. A
                    // counted card with no HP value adds a hero but no HP.
                    if (ch.IsInPlayAndHasGameText && ch.IsFlipped == false)
                    {
                        numberOfHeroes++;
                        if (ch.HitPoints.HasValue)
                        {
                            sumHP += ch.HitPoints.Value;
                        }
                    }
                }

                // Both totals must be exactly 1. Two heroes at 1 HP each give 2 and 2 and fail,
                // and so does one hero at 3 HP.
                if (numberOfHeroes == 1 && sumHP == 1) 
                {
                    HasBeenUnlocked = true;
                }
            }
            return HasBeenUnlocked;
        }
    }
}
