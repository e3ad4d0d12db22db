/*
 * Unlocks on a victory when two journal checks pass. The first sums the damage dealt by
 * TheArgentAdeptCharacter. The second compares the hero's song-card ability activations plus all
 * of the hero's power uses against the decision answers that chose the hero or the hero's cards.
 * The answers come from the hero's song cards, cards whose identifier contains TheArgentAdept, or
 * TheTalisman. Both checks rescan the whole journal on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class DarkConductorArgentAdeptCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public DarkConductorArgentAdeptCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "TheArgentAdept", "DarkConductorArgentAdeptCharacter") { }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("TheArgentAdept");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (IsGameOverVictory(action) && CheckDamageOutput() && CheckSongUses())
            {
                IsUnlocked = true;
            }
            return IsUnlocked;
        }

        // Check total damage dealt by the Character
        private bool CheckDamageOutput()
        {
            // Only entries whose source is the character card itself count; damage from the hero's
            // other cards is ignored.
            IEnumerable<DealDamageJournalEntry> entries = Journal.DealDamageEntries().Where((DealDamageJournalEntry ddje) => ddje.SourceCard != null && ddje.SourceCard.Identifier == "TheArgentAdeptCharacter");

            int totalDamage = 0;
            foreach(DealDamageJournalEntry entry in entries)
            {
                totalDamage += entry.Amount;
            }
            // For example, entries of 5, 7 and 8 total 20 and pass, while a total of 19 fails.
            return totalDamage >= 20;
        }

        // Check that Melody, Harmony, and Rhythm cards were used
        private bool CheckSongUses()
        {
            // Starts with ability activations by the hero on any Melody, Harmony or Rhythm card;
            // the list is narrowed further below.
            List<ActivateAbilityJournalEntry> tempEntries = Journal.ActivateAbilityEntries().Where((ActivateAbilityJournalEntry je) => je.ActivatingTurnTaker != null && je.ActivatingTurnTaker.Identifier == "TheArgentAdept" && (je.CardWithAbility.IsMelody || je.CardWithAbility.IsHarmony || je.CardWithAbility.IsRhythm)).ToList();
            // Every power the hero uses counts, with no filter on which card granted it.
            IEnumerable<UsePowerJournalEntry> powerEntries = Journal.UsePowerEntries().Where((UsePowerJournalEntry je) => je.PowerUser != null && je.PowerUser.Identifier == "TheArgentAdept");
            // && binds tighter than ||, so TheTalisman answers are kept only when the hero made
            // the decision. Answers from cards the hero owns are kept regardless of who decided.
            List<DecisionAnswerJournalEntry> answerEntries = Journal.DecisionAnswerEntries((DecisionAnswerJournalEntry je) => je.CardSource != null && je.CardSource.Owner != null && (je.CardSource.Owner.Identifier == "TheArgentAdept" || je.CardSource.Identifier == "TheTalisman" && je.DecisionMaker != null && je.DecisionMaker.Identifier == "TheArgentAdept")).ToList();

            // Keeps only the perform ability of InspiringSupertonic, AlacritousSubdominant and
            // SyncopatedOnslaught, and any ability of RhapsodyOfVigor or CounterpointBulwark.
            tempEntries.RemoveAll((ActivateAbilityJournalEntry je) => { return !(je.CardWithAbility.Identifier == "InspiringSupertonic" && je.AbilityKey == "perform") && !(je.CardWithAbility.Identifier == "AlacritousSubdominant" && je.AbilityKey == "perform") && !(je.CardWithAbility.Identifier == "RhapsodyOfVigor") && !(je.CardWithAbility.Identifier == "CounterpointBulwark") && !(je.CardWithAbility.Identifier == "SyncopatedOnslaught" && je.AbilityKey == "perform"); });

            // Keeps answers from those five cards, from any card whose identifier contains
            // TheArgentAdept, and from TheTalisman only when a turn taker was selected.
            answerEntries.RemoveAll((DecisionAnswerJournalEntry je) => { return je.CardSource.Identifier != "InspiringSupertonic" && je.CardSource.Identifier != "AlacritousSubdominant" && je.CardSource.Identifier != "RhapsodyOfVigor" && je.CardSource.Identifier != "CounterpointBulwark" && je.CardSource.Identifier != "SyncopatedOnslaught" && !je.CardSource.Identifier.Contains("TheArgentAdept") && (je.CardSource.Identifier != "TheTalisman" || je.SelectedTurnTaker == null); });
            // Then keeps only answers that selected a card naming or owned by the hero, or the
            // hero's own turn taker.
            answerEntries.RemoveAll((DecisionAnswerJournalEntry je) => { return !(je.SelectedCard != null && (je.SelectedCard.Identifier.Contains("TheArgentAdept") || je.SelectedCard.Owner.Identifier.Contains("TheArgentAdept")) || je.SelectedTurnTaker != null && je.SelectedTurnTaker.Identifier.Contains("TheArgentAdept")); });

            // Passes when the answers at least match the uses. Three activations and two powers
            // need five or more answers, and a game with none of either passes at 0 <= 0.
            return tempEntries.Count() + powerEntries.Count() <= answerEntries.Count();
        }
    }
}
