/*
 * Unlocks the Xtreme Prime Wardens Captain Cosmic card on a win in a game with The Enclave of the
 * Endlings and the base Captain Cosmic. At least 10 constructs must have entered play, and at
 * least 10 must have been destroyed by Captain Cosmic's cards.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class XtremePrimeWardensCaptainCosmicCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public XtremePrimeWardensCaptainCosmicCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "CaptainCosmic", "XtremePrimeWardensCaptainCosmicCharacter")
        {
        }
        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "TheEnclaveOfTheEndlings", "CaptainCosmic" }, new Dictionary<string, string>() { { "CaptainCosmic", "CaptainCosmicCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && GetConstructsPlayed() >= 10 && GetConstructsDestroyed() >= 10)
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        private int GetConstructsPlayed()
        {
            // Counts every construct entering play, whoever owns it, and a construct played twice
            // counts twice.
            return Journal.CardEntersPlayEntries().Where(cepj => cepj.Card.IsConstruct).Count();
        }

        private int GetConstructsDestroyed() {
            // Only destructions whose CardSource belongs to CaptainCosmic count, and each journal
            // entry counts separately.
            return Journal.DestroyCardEntries().Where(dcj => dcj.Card.IsConstruct && dcj.CardSource != null &&
                                                                dcj.CardSource.Owner != null && dcj.CardSource.Owner.Identifier == "CaptainCosmic").Count();
        }
    }
    
    
}
