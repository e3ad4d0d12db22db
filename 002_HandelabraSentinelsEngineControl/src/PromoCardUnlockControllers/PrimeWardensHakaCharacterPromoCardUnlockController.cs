/*
 * Unlocks the alternate Haka character on a victory against Ambuscade. Base Haka must be the only
 * hero not incapacitated and must be at maximum hit points. The shared base requirements also
 * apply.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class PrimeWardensHakaCharacterPromoCardUnlockController : PrimeWardensPromoCardUnlockController
    {
        public PrimeWardensHakaCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Haka", "PrimeWardensHakaCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            bool possible = base.IsUnlockPossibleThisGame();

            if (possible)
            {
                possible &= AreInGame(new string[] { "Haka", "Ambuscade" }, new Dictionary<string, string>()
                {
                    { "Haka", "HakaCharacter" }
                });
            }

            return possible;
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // All three conditions are read at the moment the game-over victory action is seen.
            if (IsGameOverVictory(action) && IsOnlyNonIncapacitatedHero("Haka", "HakaCharacter") && IsAtMaximumHitPoints("HakaCharacter"))
            {
                IsUnlocked = true;
            }

            return IsUnlocked;
        }
    }
}
