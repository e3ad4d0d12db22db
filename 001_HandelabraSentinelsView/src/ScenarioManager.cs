using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// The weekly one-shot issues fetched from the cloud, and the player's progress and awards
    /// for each, solo and online apart, kept in AwardRecords. A win earns the best award still
    /// possible: Mint on the first attempt without undo, one grade lower for a retry and one for
    /// an undo.
    /// </summary>
    public static class ScenarioManager
    {
        /// <summary>
        /// From no award up to the best; the values are stored as ints.
        /// </summary>
        public enum PeriodicalAward
        {
            None,
            Worn,
            Fine,
            Mint
        }

        private static AwardRecordDataModel _awardRecords;

        public static AwardRecordDataModel AwardRecords
        {
            get
            {
                if (_awardRecords == null)
                {
                    _awardRecords = new AwardRecordDataModel();
                }
                return _awardRecords;
            }
        }

        /// <summary>
        /// The fetched issues, newest start date first; null until the first fetch returns.
        /// </summary>
        public static IEnumerable<Periodical> OrderedPeriodicals { get; private set; }

        /// <summary>
        /// The newest issue that has started.
        /// </summary>
        public static Periodical LatestPeriodical
        {
            get { return OrderedPeriodicals == null ? null : OrderedPeriodicals.FirstOrDefault(p => !p.StartDate.HasValue || p.StartDate.Value <= DateTime.UtcNow); }
        }

        public static Task FetchAllPeriodicalsAsync(Action<IEnumerable<Periodical>> resultsHandler)
        {
            Debug.Log("PARSE: Fetching all Periodicals async");
            Task<IEnumerable<Periodical>> task = new ParseQuery<Periodical>("Periodical").Limit(1000).FindAsync().OnMainThread();
            return task.ContinueWith(t =>
            {
                OrderedPeriodicals = t.Result.OrderByDescending(p => p.StartDate).ToList();
                resultsHandler(OrderedPeriodicals);
            });
        }

        public static Task FetchLatestPeriodicalAsync(Action<Periodical> resultHandler)
        {
            return FetchAllPeriodicalsAsync(periodicals => resultHandler(LatestPeriodical));
        }

        public static Periodical GetPeriodicalByID(string objectID)
        {
            return OrderedPeriodicals == null ? null : OrderedPeriodicals.FirstOrDefault(p => p.ObjectId == objectID);
        }

        public static int? FindIndexOfPeriodical(string objectID)
        {
            return OrderedPeriodicals == null ? null : OrderedPeriodicals.Select(p => p.ObjectId).IndexOf(objectID);
        }

        private static ProgressRecord GetProgress(string objectID, bool isMultiplayer, bool createIfMissing)
        {
            PeriodicalAwardRecord record = AwardRecords.GetPeriodicalAwardRecord(objectID, createIfMissing);
            ProgressRecord progress = record == null ? null : (isMultiplayer ? record.OnlineProgress : record.LocalProgress);
            if (progress == null && createIfMissing)
            {
                progress = new ProgressRecord();
                if (isMultiplayer)
                {
                    record.OnlineProgress = progress;
                }
                else
                {
                    record.LocalProgress = progress;
                }
            }
            return progress;
        }

        public static PeriodicalAward GetAwardForPeriodical(string objectID, bool isMultiplayer)
        {
            ProgressRecord progress = GetProgress(objectID, isMultiplayer, false);
            return progress == null ? PeriodicalAward.None : progress.Award;
        }

        public static bool HasAnyAwardForPeriodical(string objectID)
        {
            return GetAwardForPeriodical(objectID, false) != PeriodicalAward.None || GetAwardForPeriodical(objectID, true) != PeriodicalAward.None;
        }

        /// <summary>
        /// What a win would earn now, from the attempts made and whether undo was used.
        /// </summary>
        public static PeriodicalAward GetBestPossibleAwardForPeriodical(string objectID, bool isMultiplayer)
        {
            ProgressRecord progress = GetProgress(objectID, isMultiplayer, false);
            PeriodicalAward best = PeriodicalAward.Mint;
            if (progress != null && progress.NumberOfAttempts > 1)
            {
                best = best - 1;
            }
            if (progress != null && progress.UsedUndo)
            {
                best = best - 1;
            }
            return best;
        }

        /// <summary>
        /// For a win: keeps the award it earns if better than the one held, saves, and returns the
        /// award earned.
        /// </summary>
        public static PeriodicalAward UpdateAwardForPeriodical(string objectID, bool isMultiplayer)
        {
            PeriodicalAward award = GetBestPossibleAwardForPeriodical(objectID, isMultiplayer);
            ProgressRecord progress = GetProgress(objectID, isMultiplayer, true);
            if (award > progress.Award)
            {
                progress.Award = award;
            }
            AwardRecords.Save();
            return award;
        }

        /// <summary>
        /// Counts a new game of the issue, and saves.
        /// </summary>
        public static void IncrementNumberOfAttemptsForPeriodical(string objectID, bool isMultiplayer)
        {
            GetProgress(objectID, isMultiplayer, true).NumberOfAttempts++;
            AwardRecords.Save();
        }

        public static void SetNumberOfAttemptsForPeriodical(string objectID, int numberOfAttempts, bool isMultiplayer)
        {
            GetProgress(objectID, isMultiplayer, true).NumberOfAttempts = numberOfAttempts;
        }

        public static void SetUsedUndoForPeriodical(string objectID, bool usedUndo, bool isMultiplayer, bool save = false)
        {
            GetProgress(objectID, isMultiplayer, true).UsedUndo = usedUndo;
            if (save)
            {
                AwardRecords.Save();
            }
        }

        public static void SetAwardForPeriodical(string objectID, PeriodicalAward award, bool isMultiplayer)
        {
            GetProgress(objectID, isMultiplayer, true).Award = award;
        }

        public static string GetTitleForAward(PeriodicalAward award)
        {
            return award == PeriodicalAward.None ? string.Empty : award + " Condition";
        }

        public static Color GetColorForAward(PeriodicalAward award)
        {
            switch (award)
            {
                case PeriodicalAward.Mint:
                    return new Color(0.6f, 1f, 0.8f);
                case PeriodicalAward.Fine:
                    return new Color(1f, 0.85f, 0.3f);
                case PeriodicalAward.Worn:
                    return new Color(0.75f, 0.6f, 0.45f);
                default:
                    return Color.white;
            }
        }
    }
}
