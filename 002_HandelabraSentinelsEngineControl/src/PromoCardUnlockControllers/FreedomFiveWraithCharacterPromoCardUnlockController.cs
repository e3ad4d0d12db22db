/*
 * Unlocks the Freedom Five Wraith promo after a victory. TrustFund must have been played at least
 * three times and TheWraith must have drawn at least 20 cards. SmokeBombs must also have been
 * played at least once.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class FreedomFiveWraithCharacterPromoCardUnlockController : FreedomFivePromoCardUnlockController
    {
        public FreedomFiveWraithCharacterPromoCardUnlockController(GameController gameController)
          : base(gameController, "TheWraith", "FreedomFiveWraithCharacter")
        {
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckTrustFund() && (CheckDraws() && CheckSmokeBombs()))
                IsUnlocked = true;
            return IsUnlocked;
        }

        private bool CheckTrustFund()
        {
            // Matches by card identifier alone, so each TrustFund play counts, whoever played it.
            return Enumerable.Count(Journal.PlayCardEntries().Where(pc => pc.CardPlayed.Identifier == "TrustFund")) >= 3;
        }

        private bool CheckDraws()
        {
            return Enumerable.Count(Journal.DrawCardEntries().Where(dc => dc.Hero.Identifier == "TheWraith")) >= 20;
        }

        private bool CheckSmokeBombs()
        {
            return Enumerable.Count(Journal.PlayCardEntries().Where(pc => pc.CardPlayed.Identifier == "SmokeBombs")) > 0;
        }
    }
}
