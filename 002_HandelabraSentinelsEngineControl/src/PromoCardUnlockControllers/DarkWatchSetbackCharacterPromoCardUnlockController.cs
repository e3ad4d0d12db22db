/*
 * Unlocks the alternate Setback character on any victory in a four-hero game against TheChairman
 * in RookCity. The heroes must be base Setback plus the DarkWatch versions of Expatriette, MrFixer
 * and NightMist. The game-over victory is the only action checked.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class DarkWatchSetbackCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkWatchSetbackCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Setback", "DarkWatchSetbackCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            // Any hero count other than four makes the unlock impossible, which fixes the team to
            // exactly the four listed heroes.
            if (NumberOfHeroes == 4)
            {
                return AreInGame(new string[] { "TheChairman", "Setback", "Expatriette", "MrFixer", "NightMist", "RookCity" }, new Dictionary<string, string>()
                {
                    { "Setback", "SetbackCharacter" },
                    { "Expatriette", "DarkWatchExpatrietteCharacter" },
                    { "MrFixer", "DarkWatchMrFixerCharacter" },
                    { "NightMist", "DarkWatchNightMistCharacter" }
                });
            }

            return false;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // A victory alone is enough here because the team and environment were checked before
            // play.
            if (action is GameOverAction && ((GameOverAction) action).ResultIsVictory)
            {
                IsUnlocked = true;
            }

            return IsUnlocked;
        }
    }
}
