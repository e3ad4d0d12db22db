/*
 * Unlocks the Adamant Sentinels instructions when the game ends in defeat after two things have
 * happened. First, The Sentinels must be incapacitated before any other hero. Second, a
 * "SentinelTactics" card and four signature cards must have been in play at the same time. That
 * second fact is saved as a card property journal entry on the "TheSentinelsInstructions" card.
 * CheckForUnlock writes this property after plays and reads it back when the game ends.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class AdamantSentinelsInstructionsPromoCardUnlockController : PromoCardUnlockController
    {
        private const string SentinelTacticsAndAllFourSignatures = "SentinelTacticsSignatures";

        public AdamantSentinelsInstructionsPromoCardUnlockController(GameController gameController) : base(gameController, "TheSentinels", "AdamantSentinelsInstructions") { }

        /// <summary>
        /// The unlock is possible only when all four individual Sentinels character cards are in
        /// this game.
        /// </summary>
        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("TheSentinels", "DrMedicoCharacter")
                && IsInGame("TheSentinels", "TheIdealistCharacter")
                && IsInGame("TheSentinels", "MainstayCharacter")
                && IsInGame("TheSentinels", "WritheCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            // The check runs after each play until the property is recorded. After that it is
            // skipped, so a single moment with all five cards in play is enough.
            if (action is PlayCardAction && !HasSentinelTacticsAndAllFourSignaturesBeenInPlayAtTheSameTime())
            {
                // The count must be exactly four, so five or more signature cards in play would
                // not match.
                if (GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsSignature, true).Count() == 4)
                {
                    if (GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.Identifier == "SentinelTactics", true).Count() > 0)
                    {
                        GameController.AddCardPropertyJournalEntry(FindCard("TheSentinelsInstructions"), SentinelTacticsAndAllFourSignatures, true);
                    }
                }
            }

            // All four conditions must hold together. Once IsUnlocked is set it stays true, so
            // later actions still return true.
            if (IsGameOverDefeat(action) && IsIncapacitated("TheSentinels") && WereTheSentinelsTheFirstHeroesIncapacitated() && HasSentinelTacticsAndAllFourSignaturesBeenInPlayAtTheSameTime())
            {
                IsUnlocked = true;
            }

            return IsUnlocked;
        }

        private bool WereTheSentinelsTheFirstHeroesIncapacitated()
        {
            // Takes the earliest flip journal entry for a hero character card, skipping the four
            // individual Sentinels cards. The card it finds is then compared with the instructions
            // card.
            Card firstHeroIncapacitated = Journal.FlipCardEntries().Where((FlipCardJournalEntry c) => c.Card.IsHeroCharacterCard && c.Card.Identifier != "DrMedicoCharacter" && c.Card.Identifier != "TheIdealistCharacter" && c.Card.Identifier != "MainstayCharacter" && c.Card.Identifier != "WritheCharacter")
                                                      .FirstOrDefault()
                                                      .Card;
            return firstHeroIncapacitated.Identifier == "TheSentinelsInstructions";
        }

        private bool HasSentinelTacticsAndAllFourSignaturesBeenInPlayAtTheSameTime()
        {
            // Reads the property written in CheckForUnlock. A missing property counts as false.
            Card card = FindCard("TheSentinelsInstructions");
            bool? property = FindCardProperty(card, SentinelTacticsAndAllFourSignatures);
            return property != null && (property != null && property.Value);
        }
    }
}
