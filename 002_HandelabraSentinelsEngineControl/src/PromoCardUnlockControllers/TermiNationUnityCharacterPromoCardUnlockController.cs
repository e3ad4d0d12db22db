/*
 * Unlocks the TermiNation Unity card at the step from the environment phase into the villain
 * phase. The heroes must have more than five targets in play per hero, and must have stayed above
 * that count through the previous round's journal. Any Unity except the Freedom Six character
 * qualifies.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.PromoCardUnlockControllers
{
    public class TermiNationUnityCharacterPromoCardUnlockController : PromoCardUnlockController
    {
        public TermiNationUnityCharacterPromoCardUnlockController(GameController gameController) : base(gameController, "Unity", "TermiNationUnityCharacter")
        {
        }

        public override bool IsUnlockPossibleThisGame()
        {
            return IsInGame("Unity") && !IsInGame("Unity", "UnityFreedomSixCharacter");
        }

        public override bool CheckForUnlock(GameAction action)
        {
            if (action != null && action is PhaseChangeAction
                && ((PhaseChangeAction)action).ToPhase != null && ((PhaseChangeAction)action).ToPhase.IsVillain
                && ((PhaseChangeAction)action).FromPhase != null && ((PhaseChangeAction)action).FromPhase.IsEnvironment
                && this.TotalHeroTargetCountAbove(5 * NumberOfHeroes))
            {
                IsUnlocked = true;
            }

            return IsUnlocked;
        }

        public bool TotalHeroTargetCountAbove(int count)
        {
            bool doesMatch = true;

            // Starts from the live count and undoes the enter and leave entries one at a time,
            // newest first, failing at any point at or below the threshold. With 3 heroes the
            // threshold is 15, and 17 targets now with two entered-play records rewinds to 16 and
            // then 15, giving false.
            int counter = TotalHeroTargetCount();
            if (counter <= count)
            {
                doesMatch = false;
            }
            else
            {               
                // Only entries whose Round is one less than the current round are rewound.
                IEnumerable<TargetJournalEntry> targetEntries = Journal.TargetEntersOrLeavesEntries().Where(e => e.Round == GameController.Game.Round - 1).OrderByDescending(e => Journal.GetEntryIndex(e));
                foreach (TargetJournalEntry entry in targetEntries)
                {
                    // Traversing backwards so we need to do the opposite operation.
                    if (entry is TargetLeavesPlayJournalEntry)
                    {
                        counter = counter + 1;
                    }
                    else
                    {
                        counter = counter - 1;
                    }

                    if (counter <= count)
                    {
                        doesMatch = false;
                        break;
                    }
                }

            }

            return doesMatch;
        }

        public int TotalHeroTargetCount()
        {
            // Counts hero targets in play whose definitions give printed HP.
            return FindCardsWhere(c => c.IsTarget && c.IsInPlay && c.IsHero && c.Definition.HitPoints.HasValue).Count();
        }
    }
}
