using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.View
{
    public static class FoilHelper
    {
        /// <summary>
        /// Built once and cached. Without DigitalFoilHero it stays empty. With foil as the default
        /// it holds every possible identifier minus the stored exceptions; otherwise it holds only
        /// the stored ones. For example, default foil, all {A,B,C} and stored "B" give {A,C}.
        /// </summary>
        public static HashSet<string> PreferredFoilIdentifiers
        {
            get
            {
                if (_foilIdentifierCache == null)
                {
                    _foilIdentifierCache = new HashSet<string>();
                    if (DLCHelper.IsProductPurchased("DigitalFoilHero"))
                    {
                        var defaultsToFoil = PlayerPrefsX.GetBool(GameConstants.DefaultFoilsKey, false);
                        if (defaultsToFoil)
                        {
                            _foilIdentifierCache.UnionWith(GetAllPossibleFoilIdentifiers());
                        }

                        var prefs = GetFoilPrefs();
                        if (prefs != null)
                        {
                            foreach (var identifier in prefs)
                            {
                                if (defaultsToFoil)
                                {
                                    _foilIdentifierCache.Remove(identifier);
                                }
                                else
                                {
                                    _foilIdentifierCache.Add(identifier);
                                }
                            }
                        }
                    }
                }
                // The same set instance is returned every time, so edits made through it persist
                // until the cache is reset.
                return _foilIdentifierCache;
            }
        }

        /// <summary>
        /// Forces a rebuild from prefs on the next access.
        /// </summary>
        public static void ResetFoilIdentifierCache()
        {
            _foilIdentifierCache = null;
        }
        
        /// <summary>
        /// Includes initial, off-to-the-side and promo identifiers, whether or not a card has a
        /// foil; empty for an unknown deck.
        /// </summary>
        public static IEnumerable<string> GetPossibleFoilIdentifiers(string deckIdentifier)
        {
            var identifiers = new List<string>();

            // add identifiers for both the standard set and the promo cards
            var deck = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            if (deck != null)
            {
                identifiers.AddRange(deck.InitialCardIdentifiers);
                identifiers.AddRange(deck.InitialOffToTheSideCardIdentifiers);
                identifiers.AddRange(deck.PromoCardDefinitions.Select(c => c.PromoIdentifier));
            }

            return identifiers;
        }

        public static IEnumerable<string> GetPreferredFoilIdentifiers(string deckIdentifier)
        {
            return GetPossibleFoilIdentifiers(deckIdentifier).Where(ShouldUseFoil);
        }

        /// <summary>
        /// Hero and villain foils need separate purchases; a card that is neither hero nor villain
        /// never qualifies.
        /// </summary>
        public static bool CanUseFoil(Card card)
        {
            return (card.IsHero && DLCHelper.IsProductPurchased("DigitalFoilHero"))
                || (card.IsVillain && DLCHelper.IsProductPurchased("DigitalFoilVillain"));
        }

        public static bool ShouldUseFoil(string foilIdentifier)
        {
            return PreferredFoilIdentifiers.Contains(foilIdentifier);
        }

        public static bool ShouldUseFoilForCard(Card card)
        {
            // Promo cards are keyed by promo identifier, others by plain identifier.
            var identifier = card.PromoIdentifierOrIdentifier;
            return PreferredFoilIdentifiers.Contains(identifier);
        }

        public static void SetUseFoilForIdentifier(string foilIdentifier, bool useFoil)
        {
            // Edits the cached set in place, then rewrites the prefs from it.
            var set = PreferredFoilIdentifiers;
            if (useFoil)
            {
                set.Add(foilIdentifier);
            }
            else if (set.Contains(foilIdentifier))
            {
                set.Remove(foilIdentifier);
            }
            SaveFoilPrefs();
        }

        public static void SetUseFoilForCard(Card card)
        {
            var identifier = card.PromoIdentifierOrIdentifier;
            // Stores the card's current foil state as the preference.
            SetUseFoilForIdentifier(identifier, card.IsFoilVersion);
        }

        public static void ChangeDefaults(bool defaultToFoil)
        {
            // change the 'setting'...
            PlayerPrefsX.SetBool(GameConstants.DefaultFoilsKey, defaultToFoil);

            // clear 'exceptions' - we don't want to remember any previous preferences when defaulting to the new type
            PlayerPrefsX.DeleteKey(GameConstants.FoilIdentifiersKey);

            // we'll need to save before new matches are started
            PlayerPrefsX.Save();

            // Reset after saving, so the next read rebuilds from the new default with no
            // exceptions.
            ResetFoilIdentifierCache();
        }

        #region Private

        // will be HashSet<string> of identifiers or promo identifiers which, if present,
        // means that a card of the given type should or should not be foil.
        private static HashSet<string> _foilIdentifierCache;

        private static void SaveFoilPrefs()
        {
            var defaultsToFoil = PlayerPrefsX.GetBool(GameConstants.DefaultFoilsKey, false);

            // if the default is foil, save the exceptions (cards we're not foil for) by doing the complement.
            // if the default is not foil, then save the exceptions (cards we are foil for) directly.
            IEnumerable<string> exceptions = null;
            // For example, default foil, all {A,B,C} and preferred {A,C} save just "B".
            if (defaultsToFoil)
            {
                var allPossible = GetAllPossibleFoilIdentifiers();
                exceptions = allPossible.Except(PreferredFoilIdentifiers);
            }
            else
            {
                exceptions = PreferredFoilIdentifiers;
            }

            // save on a flat string as a single comma-separated value.
            var str = exceptions.ToRecursiveString(",");                                                 
            PlayerPrefsX.SetString(GameConstants.FoilIdentifiersKey, str);
            PlayerPrefsX.Save();
        }

        private static IEnumerable<string> GetFoilPrefs()
        {
            // e.g. just store a comma-separated list for now
            var str = PlayerPrefsX.GetString(GameConstants.FoilIdentifiersKey);
            IEnumerable<string> prefs = null;
            if (!string.IsNullOrEmpty(str))
            {               
                // No trimming is done, so identifiers must not contain commas or surrounding
                // spaces.
                prefs = str.Split(',');
            }
            return prefs;
        }

        private static IEnumerable<string> GetAllPossibleFoilIdentifiers()
        {
            var identifiers = new HashSet<string>();

            // Only heroes are scanned, so villain identifiers never join the default-foil set.
            foreach (var heroName in DeckDefinition.AvailableHeroes)
            {
                // use 'hard encoded' identifiers (not DLC definition) to avoid the case where
                // a player can download a DLC hero, use foils for it, uninstall, and never see that
                // set of foil defaults again (when it becomes a false positive)
                var heroDef = DeckDefinitionCache.GetDeckDefinition(heroName);

                foreach(var cardDef in heroDef.CardDefinitions.Concat(heroDef.PromoCardDefinitions))
                {
                    // A card counts as foil-capable only if it defines a foil background colour.
                    if (!string.IsNullOrEmpty(cardDef.FoilBackgroundColor))
                    {
                        identifiers.Add(cardDef.PromoIdentifierOrIdentifier);
                    }
                }
            }

            return identifiers;
        }

        #endregion

    }
}
