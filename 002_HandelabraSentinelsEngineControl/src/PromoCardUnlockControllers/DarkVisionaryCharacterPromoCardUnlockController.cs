/*
 * Unlock check needing TheVisionary and GloomWeaver with the character cards named in the
 * dictionary; it unlocks on a victory where GloomWeaverCharacter is flipped, TheVisionaryCharacter
 * dealt it the final damage, and a TelekineticCocoon was destroyed this turn.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class DarkVisionaryCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkVisionaryCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheVisionary", "DarkVisionaryCharacter") { }
        public override bool IsUnlockPossibleThisGame() { return AreInGame(new string[] { "TheVisionary", "GloomWeaver" }, new Dictionary<string, string> { { "TheVisionary", "TheVisionaryCharacter" }, { "GloomWeaver", "GloomWeaverCharacter" } }); }
        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && IsCardFlipped("GloomWeaverCharacter"))
            {
                if (DidDealFinalDamage("TheVisionaryCharacter", "GloomWeaverCharacter"))
                {
                    // The predicate keeps only destructions that happened in a start-of-turn
                    // phase.
                    if (WasDestroyedThisTurn("TelekineticCocoon", (DestroyCardJournalEntry e) => e.TurnPhase.IsStart))
                    {
                        IsUnlocked = true;
                    }
                }
            }
            return IsUnlocked;
        }
    }
}
