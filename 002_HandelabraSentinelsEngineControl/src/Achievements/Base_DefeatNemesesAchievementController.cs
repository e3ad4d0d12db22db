using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Diagnostics;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Achievements
{
    /// <summary>
    /// Adds progress when the heroes win and the last damage to a villain character came from a
    /// nemesis of that villain.
    /// </summary>
    public class Base_DefeatNemesesAchievementController : IncrementalAchievementController
    {
        public Base_DefeatNemesesAchievementController(GameController gameController, Achievement achievement)
            : base(gameController, achievement)
        {
        }

        /// <summary>
        /// Only achievable when at least one non-villain card has a nemesis among the villain
        /// character cards.
        /// </summary>
        public override bool IsAchievable
        {
            get
            {
                IEnumerable<Card> villainCharacters = GameController.FindCardsWhere(c => c.IsVillainCharacterCard, true);
                return GameController.FindCardsWhere(c => !c.IsVillainCharacterCard, true).Any
                    (
                        c => villainCharacters.Any(v => GameController.Game.AreNemeses(c, v))
                    );
            }
        }

        public override double? CheckForIncrement(GameAction gameAction)
        {
            bool game_over = gameAction is GameOverAction;
            GameOverAction gameOverAction = gameAction as GameOverAction;
            bool success = game_over && gameAction.IsSuccessful;
            bool hero_win = game_over && gameOverAction.ResultIsVictory;
            if (game_over && success && hero_win)
            {
                // If a villain lost then the last instruction that referenced them should have been 
                // (unless a card did something weird like destroying themselves)
                // DestroyCard, or move themselves to outside the play area, preceded by a DealDamage

                // Check in reverse chronologic for the last DealDamage that would have caused the hero to win 
                DealDamageJournalEntry lastDamage 
                    = Journal.MostRecentDealDamageEntry
                    (
                        (e) => e.TargetCard.IsVillainCharacterCard
                    );

                // Make sure the damage was dealt by a nemesis of its target
                if (lastDamage != null && lastDamage.SourceCard != null 
                 && GameController.Game.AreNemeses(lastDamage.SourceCard, lastDamage.TargetCard))
                {
                    // Get all instructions after that instruction
                    IEnumerable<JournalEntry> instructions = Journal.Entries.SkipWhile<JournalEntry>((e) => e != lastDamage).Skip(1);

                    // Check in the instructions to see if an empty list met our requirements, 
                    // or if all of them came from destroy cards by the same card that did the damage...
                    bool isFinalInstruction = instructions.Count() == 0;
                    if (!isFinalInstruction)
                    {
                        // ...or...
                        if (instructions.All((e) => e is DestroyCardJournalEntry))
                        {
                            // Every trailing entry must be a destruction of the damaged villain
                            // caused by the same card that dealt the damage.
                            if (instructions.Select<JournalEntry, DestroyCardJournalEntry>((e) => e as DestroyCardJournalEntry).All((d) => d.Card == lastDamage.TargetCard && lastDamage.SourceCard != null && d.CardSource == lastDamage.SourceCard))
                            {
                                // ...a whole bunch of DestroyCard cosmetic actions from the same card that dealt damage to it...
                                isFinalInstruction = true;
                            }
                        }
                        // ...or...
                        else if (instructions.All((e) => e is TargetLeavesPlayJournalEntry))
                        {
                            // Leave-play entries are matched against the card that caused the
                            // damage, not the damage source itself.
                            if (instructions.Select<JournalEntry, TargetLeavesPlayJournalEntry>((e) => e as TargetLeavesPlayJournalEntry).All((d) => d.Target == lastDamage.TargetCard && lastDamage.SourceCard != null && d.CardSource == lastDamage.CardThatCausedDamageToOccur))
                            {
                                // ...or leave play move cosmetic actions from the card that dealt a killing blow
                                isFinalInstruction = true;
                            }
                        }
                    }

                    if (isFinalInstruction)
                    {
                        Log.Debug("CheckForIncrement: Is final damage");
                        // Each qualifying win adds 10, so ten such wins reach 100.
                        return IncrementProgress( 10.0 );
                    }
                }
            }

            // Null means no progress change for this action.
            return null;
        }
    }
}
