/*
 * Decides whether a promo character unlocks by reading the game journal at the end of a victorious
 * game. IsUnlockPossibleThisGame limits the check to games that include both named decks.
 * CheckForUnlock runs against each action and needs a victory, at least 5 Construct and at least
 * 10 Manifestation destructions, and the final damage from the named character. Once IsUnlocked is
 * set it stays set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class CaptainCosmicRequitalCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public CaptainCosmicRequitalCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "CaptainCosmic", "CaptainCosmicRequitalCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "Infinitor", "CaptainCosmic" }, new Dictionary<string, string>() { { "CaptainCosmic", "CaptainCosmicCharacter" }, { "Infinitor", "InfinitorCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // && short-circuits, so the journal scans run only on a victory action, and every
            // condition must hold at that same moment.
            if (IsGameOverVictory(action) && GetConstructsDestroyed() >= 5 && GetManifestationsDestroyed() >= 10 && DidDealFinalDamage("CaptainCosmicCharacter", "InfinitorCharacter"))
            {
                IsUnlocked = true;
            }
            // Nothing here clears IsUnlocked, so a true result from an earlier action keeps being
            // returned.
            return IsUnlocked;
        }

        // count the number of Constructs destroyed
        private int GetConstructsDestroyed()
        {
            // Each destroy entry counts, so one Construct destroyed twice adds 2 toward the 5.
            return (from dce in Journal.DestroyCardEntries() where dce.Card.IsConstruct == true select dce).Count();
        }

        // count the number of Manifestations destroyed
        private int GetManifestationsDestroyed()
        {
            return (from dcj in Journal.DestroyCardEntries() where dcj.Card.IsManifestation select dcj).Count();
        }
    }
}
