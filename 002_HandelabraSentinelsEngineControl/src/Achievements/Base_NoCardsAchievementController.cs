/*
 * Unlocks on a hero victory when the journal shows no hero card played during the game. Only a
 * successful GameOverAction with a victory result is examined; otherwise the stored unlock state
 * is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    public class Base_NoCardsAchievementController : AchievementController
    {
        public Base_NoCardsAchievementController(GameController gameController, Achievement achievement)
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
                // Entries flagged IsInitialCard are left out, and villain and environment plays
                // are ignored. An empty journal gives a count of 0 and unlocks.
                IEnumerable<PlayCardJournalEntry> heroCardsPlayed = Journal.AllJournalEntries<PlayCardJournalEntry>().Where((p)=> p.CardPlayed.IsHero && !p.IsInitialCard);
                int totalCardsPlayed = heroCardsPlayed.Count();
                if (totalCardsPlayed == 0)
                {
                    HasBeenUnlocked = true;
                }
            }
            return HasBeenUnlocked;
        }
    }
}
