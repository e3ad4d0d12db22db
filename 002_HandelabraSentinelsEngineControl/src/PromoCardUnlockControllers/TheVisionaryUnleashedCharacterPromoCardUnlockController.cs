/*
 * Unlocks at any game-over action, not only a victory, when TheVisionary is incapacitated,
 * TheArgentAdept is not, and the Adept's song cards were used on TheVisionary. Those uses must
 * cover all three kinds, melody, harmony and rhythm. Every journal entry is scanned, narrowed to
 * the Adept's decision answers that picked TheVisionary, then tested once per song kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TheVisionaryUnleashedCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TheVisionaryUnleashedCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheVisionary", "TheVisionaryUnleashedCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return AreInGame(new string[] { "TheVisionary", "TheArgentAdept", "TheEnclaveOfTheEndlings" }, new Dictionary<string, string>() { { "TheVisionary", "DarkVisionaryCharacter" }, { "TheArgentAdept", "TheArgentAdeptCharacter" } });
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOver(action) && IsIncapacitated("TheVisionary") && !IsIncapacitated("TheArgentAdept") && CheckSongUses())
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        // Check that Melody, Harmony, and Rhythm cards were used
        private bool CheckSongUses()
        {
            bool usedMelody = false;
            bool usedHarmony = false;
            bool usedRhythm = false;

            // Reads entries of every type whose source card is an Adept-owned Melody, Harmony or
            // Rhythm card.
            List<JournalEntry> songEntries = Journal.Entries.Where((JournalEntry je) => je.CardSource != null && je.CardSource.Owner != null && je.CardSource.Owner.Identifier == "TheArgentAdept" && (je.CardSource.IsMelody || je.CardSource.IsHarmony || je.CardSource.IsRhythm)).ToList();
 
            // Removes everything except decision answers the Adept made that selected a card or
            // turn taker whose identifier contains TheVisionary.
            songEntries.RemoveAll((JournalEntry je) => { return !(je is DecisionAnswerJournalEntry) || ((je as DecisionAnswerJournalEntry).DecisionMaker == null || !((je as DecisionAnswerJournalEntry).DecisionMaker.Identifier == "TheArgentAdept") || !((je as DecisionAnswerJournalEntry).SelectedCard != null && (je as DecisionAnswerJournalEntry).SelectedCard.Identifier.Contains("TheVisionary") || (je as DecisionAnswerJournalEntry).SelectedTurnTaker != null && (je as DecisionAnswerJournalEntry).SelectedTurnTaker.Identifier.Contains("TheVisionary"))); });

            // The three tests are independent, so one card flagged as more than one kind can set
            // several flags.
            if (songEntries.Any((JournalEntry je) => je.CardSource.IsMelody))
            {
                usedMelody = true;
            }

            if (songEntries.Any((JournalEntry je) => je.CardSource.IsHarmony))
            {
                usedHarmony = true;
            }

            if (songEntries.Any((JournalEntry je) => je.CardSource.IsRhythm))
            {
                usedRhythm = true;
            }
            // Missing any one kind fails. For example, melody and rhythm uses without a harmony
            // use return false.
            return usedMelody && usedHarmony && usedRhythm;
        }
    }
}
