using System.Collections.Generic;
using System.Linq;
using Parse;

namespace Handelabra.Sentinels.View
{
    /// <summary>
    /// A fixed game set-up kept in the cloud class "Scenario"; the key constants match the columns
    /// NewGameDataContainer.GetExportScenarioJSON writes, plus the optional random seed.
    /// </summary>
    [ParseClassName("Scenario")]
    public class Scenario : BaseParseObject
    {
        public const string VillainsKey = "villains";
        public const string HeroesKey = "heroes";
        public const string EnvironmentsKey = "environments";
        public const string VariantsKey = "variants";
        public const string AdvancedKey = "advanced";
        public const string ChallengeKey = "challenge";
        public const string AdvancedIdentifiersKey = "advancedIdentifiers";
        public const string ChallengeIdentifiersKey = "challengeIdentifiers";
        public const string RandomSeedKey = "randomSeed";

        private Dictionary<string, string> _variants;

        public Scenario() : base()
        {
        }

        public IEnumerable<string> Villains
        {
            get { return this.GetStringList(VillainsKey); }
        }

        public IEnumerable<string> Heroes
        {
            get { return this.GetStringList(HeroesKey); }
        }

        public IEnumerable<string> Environments
        {
            get { return this.GetStringList(EnvironmentsKey); }
        }

        /// <summary>
        /// Villains, then heroes, then environments.
        /// </summary>
        public IEnumerable<string> TurnTakerIdentifiers
        {
            get { return this.Villains.Concat(this.Heroes).Concat(this.Environments); }
        }

        /// <summary>
        /// Deck identifier to promo identifier. Built once, so every caller gets the same
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> Variants
        {
            get
            {
                if (_variants == null)
                {
                    IDictionary<string, object> stored = this.GetValue<IDictionary<string, object>>(VariantsKey);
                    _variants = stored == null ? new Dictionary<string, string>() : stored.ToDictionary(p => p.Key, p => p.Value.ToString());
                }
                return _variants;
            }
        }

        public bool Advanced
        {
            get { return this.GetValue<bool>(AdvancedKey); }
        }

        public bool Challenge
        {
            get { return this.GetValue<bool>(ChallengeKey); }
        }

        public IEnumerable<string> AdvancedIdentifiers
        {
            get { return this.GetStringList(AdvancedIdentifiersKey); }
        }

        public IEnumerable<string> ChallengeIdentifiers
        {
            get { return this.GetStringList(ChallengeIdentifiersKey); }
        }

        /// <summary>
        /// Null when the scenario fixes no seed.
        /// </summary>
        public int? RandomSeed
        {
            get { return this.ContainsKey(RandomSeedKey) ? this.GetValue<int>(RandomSeedKey) : (int?)null; }
        }

        /// <summary>
        /// Whether every deck of the scenario is playable (bought, downloaded and up to date), as
        /// the set-up screen checks its decks.
        /// </summary>
        public bool HasRequiredDLC()
        {
            return this.TurnTakerIdentifiers.All(DLCHelper.IsDeckPlayable);
        }
    }
}
