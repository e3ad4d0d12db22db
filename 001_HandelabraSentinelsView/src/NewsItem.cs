/*
 * Exposes a news entry's cloud columns as read-only typed properties. Each getter reads the column
 * named by its key constant, using GetValue for single values and GetStringList for the
 * list-valued limits. No limit is checked here; the class only supplies the values to whatever
 * decides what to show.
 */
using System;
using System.Collections.Generic;
using Parse;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// A main-menu news entry kept in the cloud class "NewsItem". NewsHelper shows an entry only
    /// where its optional limits (builds, platforms, stores, expansions, UTC dates) allow, chosen
    /// by weight.
    /// </summary>
    [ParseClassName("NewsItem")]
    public class NewsItem : BaseParseObject
    {
        /// <summary>
        /// These strings are the column names in the cloud class, so changing one makes its getter
        /// read a different column.
        /// </summary>
        public const string TitleKey = "title";
        public const string DescriptionKey = "description";
        public const string ImageURLKey = "imageURL";
        public const string ButtonTitleKey = "buttonTitle";
        public const string ButtonURLKey = "buttonURL";
        public const string WeightKey = "weight";
        public const string MinBuildKey = "minBuild";
        public const string MaxBuildKey = "maxBuild";
        public const string PlatformsKey = "platforms";
        public const string StoresKey = "stores";
        public const string OwnedExpansionsKey = "ownedExpansions";
        public const string MissingExpansionsKey = "missingExpansions";
        public const string StartDateKey = "startDate";
        public const string EndDateKey = "endDate";

        /// <summary>
        /// Parse builds instances of a registered subclass through a public parameterless
        /// constructor, so this one has to stay.
        /// </summary>
        public NewsItem() : base()
        {
        }

        public string Title
        {
            get { return this.GetValue<string>(TitleKey); }
        }

        public string Description
        {
            get { return this.GetValue<string>(DescriptionKey); }
        }

        public string ImageURL
        {
            get { return this.GetValue<string>(ImageURLKey); }
        }

        public string ButtonTitle
        {
            get { return this.GetValue<string>(ButtonTitleKey); }
        }

        public string ButtonURL
        {
            get { return this.GetValue<string>(ButtonURLKey); }
        }

        public int Weight
        {
            get { return this.GetValue<int>(WeightKey); }
        }

        public int MinBuild
        {
            get { return this.GetValue<int>(MinBuildKey); }
        }

        public int MaxBuild
        {
            get { return this.GetValue<int>(MaxBuildKey); }
        }

        /// <summary>
        /// Platforms, Stores and the two expansion lists are each read as a string sequence, so the
        /// columns are expected to hold lists of strings.
        /// </summary>
        public IEnumerable<string> Platforms
        {
            get { return this.GetStringList(PlatformsKey); }
        }

        public IEnumerable<string> Stores
        {
            get { return this.GetStringList(StoresKey); }
        }

        /// <summary>
        /// Expansions the player must own to see this entry.
        /// </summary>
        public IEnumerable<string> OwnedExpansions
        {
            get { return this.GetStringList(OwnedExpansionsKey); }
        }

        /// <summary>
        /// Expansions the player must not own to see this entry.
        /// </summary>
        public IEnumerable<string> MissingExpansions
        {
            get { return this.GetStringList(MissingExpansionsKey); }
        }

        /// <summary>
        /// StartDate and EndDate are typed as a plain DateTime, unlike Periodical's nullable dates,
        /// so these getters never return null for an absent date.
        /// </summary>
        public DateTime StartDate
        {
            get { return this.GetValue<DateTime>(StartDateKey); }
        }

        public DateTime EndDate
        {
            get { return this.GetValue<DateTime>(EndDateKey); }
        }
    }
}
