/*
 * Checks at victory that Tachyon is not incapacitated and that no bounty was played next to any
 * card other than Ambuscade's character. It also checks that neither ChronoRanger's nor Tachyon's
 * character dealt Ambuscade the final damage, and that the last card played was not SuckerPunch.
 * All of it is read from the journal, and IsUnlocked latches once set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class ChronoRangerBestOfTimesCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public ChronoRangerBestOfTimesCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "ChronoRanger", "ChronoRangerBestOfTimesCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "ChronoRanger", "Tachyon", "Ambuscade", "WagnerMarsBase" }, new Dictionary<string, string>() { { "ChronoRanger", "ChronoRangerCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && !IsIncapacitated("Tachyon") && CheckNoOtherBountyPlays())
            {
                // LastOrDefault over every play entry gives the most recent card played in the
                // game, or null when nothing was played.
                PlayCardJournalEntry entry = Journal.PlayCardEntries().LastOrDefault();
                if (!DidDealFinalDamage("ChronoRangerCharacter", "AmbuscadeCharacter") && !DidDealFinalDamage("TachyonCharacter", "AmbuscadeCharacter"))
                {
                    // A null entry passes, so a game with no recorded plays does not block the
                    // unlock.
                    if (entry == null || entry.CardPlayed.Identifier != "SuckerPunch")
                    {
                        IsUnlocked = true;
                    }
                }
            }
            return IsUnlocked;
        }

        private bool CheckNoOtherBountyPlays()
        {
            // Only bounties placed next to a card count against the unlock; a bounty played
            // elsewhere, or next to AmbuscadeCharacter, leaves the count at zero.
            return (from pc in Journal.PlayCardEntries() where pc.CardPlayed != null && pc.CardPlayed.IsBounty && pc.PlayCardLocation != null && pc.PlayCardLocation.IsNextToCard && pc.PlayCardLocation.OwnerCard != null && pc.PlayCardLocation.OwnerCard.Identifier != "AmbuscadeCharacter" select pc).Count() == 0;
        }
    }
}
