/*
 * Unlocks the alternate MrFixer character when the "MrFixerCharacter" card flips right after
 * damage from "TheOperative". "BloodyKnuckles" and a style card must have been in play before this
 * turn's move, and no tool card may have been. The game also needs the base MrFixer character,
 * TheChairman and RookCity.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class DarkWatchMrFixerCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkWatchMrFixerCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "MrFixer", "DarkWatchMrFixerCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "MrFixer", "TheChairman", "RookCity" }, new Dictionary<string, string>()
            {
                { "MrFixer", "MrFixerCharacter" }
            });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // DidJustFlip limits the check to the flip of "MrFixerCharacter". The damage test
            // looks only at the most recent damage journal entry.
            if (action is FlipCardAction && DidJustFlip((FlipCardAction) action, "MrFixerCharacter"))
            {
                if (Journal.DoesMostRecentDealDamageEntryMatchCriteria((DealDamageJournalEntry dd) => dd.SourceCard != null && dd.SourceCard.Identifier == "TheOperative" && dd.TargetCard.Identifier == "MrFixerCharacter") && WasInPlayBeforeMoveThisTurn("BloodyKnuckles"))
                {
                    if (WasInPlayBeforeMoveThisTurn((Card c) => c.IsStyle))
                    {
                        // Any tool card in play before the move blocks the unlock.
                        if (!WasInPlayBeforeMoveThisTurn((Card c) => c.IsTool))
                        {
                            IsUnlocked = true;
                        }
                    }
                }
            }

            return IsUnlocked;
        }
    }
}
