/*
 * Needs BaronBlade's character plus SkyScraper in any of three forms before an unlock is possible.
 * At victory the switch-card journal is grouped by turn, and a turn qualifies when its switches
 * touched the Normal, Tiny and Huge forms. At least three qualifying turns unlock the card, and
 * IsUnlocked latches once set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class ExtremistSkyScraperNormalCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public ExtremistSkyScraperNormalCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "SkyScraper", "ExtremistSkyScraperNormalCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            // The three SkyScraper checks are joined with ||, so any one starting form is enough,
            // but BaronBlade's character is always required.
            return AreInGame(new string[] { "BaronBlade" }, new Dictionary<string, string>() { { "BaronBlade", "BaronBladeCharacter" } }) && (AreInGame(new string[] { "SkyScraper" }, new Dictionary<string, string>() { { "SkyScraper", "SkyScraperNormalCharacter" } }) || AreInGame(new string[] { "SkyScraper" }, new Dictionary<string, string>() { { "SkyScraper", "SkyScraperTinyCharacter" } }) || AreInGame(new string[] { "SkyScraper" }, new Dictionary<string, string>() { { "SkyScraper", "SkyScraperHugeCharacter" } }));
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckSizes())
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        // Ensure that on at least three turns, switches involved the Normal, Tiny and Huge forms
        private bool CheckSizes()
        {
            // Both switched cards must have a SharedIdentifier containing SkyScraper for their
            // turn to be considered. Distinct makes each turn one candidate, and entries with no
            // turn index form a single null group.
            IEnumerable<int?> cycleIndices = (from sc in Journal.SwitchCardEntries() where sc.CardA != null && sc.CardA.SharedIdentifier != null && sc.CardA.SharedIdentifier.Contains("SkyScraper") && sc.CardB != null && sc.CardB.SharedIdentifier != null && sc.CardB.SharedIdentifier.Contains("SkyScraper") select sc.TurnIndex).Distinct();
            int cyclesPerformed = 0;
            foreach (int? index in cycleIndices)
            {
                bool normalPair = false;
                bool hugePair = false;
                bool tinyPair = false;
                // Rescans every switch entry with this turn index, including those the query above
                // did not match.
                foreach (SwitchCardJournalEntry entry in Journal.SwitchCardEntries().Where((SwitchCardJournalEntry scje) => scje.TurnIndex == index))
                {
                    // The form is judged by substring of either card's identifier. For example,
                    // Normal to Huge then Huge to Tiny in one turn sets all three flags.
                    if (entry.CardA.Identifier.Contains("Normal") || entry.CardB.Identifier.Contains("Normal"))
                    {
                        normalPair = true;
                    }
                    if (entry.CardA.Identifier.Contains("Huge") || entry.CardB.Identifier.Contains("Huge"))
                    {
                        hugePair = true;
                    }
                    if (entry.CardA.Identifier.Contains("Tiny") || entry.CardB.Identifier.Contains("Tiny"))
                    {
                        tinyPair = true;
                    }
                }
                if (normalPair && hugePair && tinyPair)
                {
                    cyclesPerformed++;
                }
            }
            // For example, qualifying switches on three different turns give 3 and pass, while two
            // turns fail however many switches they hold.
            return cyclesPerformed >= 3;
        }
    }
}
