/*
 * Unlocks on a hero victory when no power was used in the whole game, read from the journal at the
 * moment of a successful winning GameOverAction.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_NoPowersAchievementController : AchievementController
    {
        public Base_NoPowersAchievementController(GameController gameController, Achievement achievement)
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
                // Every UsePowerJournalEntry counts, whoever used the power, so a single entry
                // blocks the unlock. Once the flag is true it stays set.
                int totalPowersUsed = Journal.AllJournalEntries<UsePowerJournalEntry>().Count();
                if (totalPowersUsed == 0)
                {
                    HasBeenUnlocked = true;
                }
            }
            return HasBeenUnlocked;
        }
    }
}
