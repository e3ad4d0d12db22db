/*
 * Decides which promo variant cards are available and unlocked by reading and writing boolean
 * flags in player preferences. Each promo has two flags, keyed by its identifier plus one of two
 * suffixes: a normal unlock flag and a cheat-code flag. A promo counts as unlocked if either flag
 * is set, and the cheat flag counts only when allowed. AvailableVariantsForDeck filters a deck's
 * promos to those listed as available and not excluded, and the per-deck and all-deck queries
 * build on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using JetBrains.Annotations;

namespace Handelabra.Sentinels.View
{
    public class PromoHelper
    {
        /// <summary>
        /// Promo identifiers left out of the available-variant lists and refused by
        /// CanUnlockPromoCardNow, even when a deck defines them.
        /// </summary>
        public static string[] ExcludedVariants = new[] { "FreedomFiveAbsoluteZeroCharacter", "FreedomFiveLegacyCharacter", "RaSettingSunCharacter", "ExtremistSkyScraperNormalCharacter", "FreedomFiveTachyonCharacter",
            "FreedomFiveWraithCharacter", "FreedomFiveBunkerCharacter"
        };

        [UsedImplicitly]
        public static bool IsPromoUnlocked([NotNull] string promoIdentifier, bool allowCheatCode = true)
        {
            // Either flag is enough; with allowCheatCode false, only the normal unlock flag
            // counts.
            return PlayerPrefsX.GetBool(promoIdentifier + GameController.HasPromoCardBeenUnlockedString) || (allowCheatCode && PlayerPrefsX.GetBool(promoIdentifier + GameConstants.VariantCheatCodeEnteredKeySuffix));
        }
        public static bool IsPromoUnlocked([NotNull] Card card, bool allowCheatCode = true)
        {
            // For two owners the card's own promo identifier is replaced, so every card of those
            // decks reads one shared unlock flag.
            var identifier = card.Definition.PromoIdentifier;
            
            if (card.Owner.Identifier == "TheSentinels")
            {
                identifier = "AdamantSentinelsInstructions";
            }
            if (card.Owner.Identifier == "SkyScraper")
            {
                identifier = "ExtremistSkyScraperNormalCharacter";
            }
            
            return IsPromoUnlocked(identifier, allowCheatCode);
        }

        [UsedImplicitly]
        public static bool HasUnlockedPromos(TurnTaker tt)
        {
            // True once at least one available, non-excluded variant of the deck is unlocked,
            // counting cheat-code unlocks.
            return (UnlockedPromosForDeck(tt.DeckDefinition).Count() > 0);
        }

        [UsedImplicitly]
        public static IEnumerable<CardDefinition> AvailableVariantsForDeck(DeckDefinition deckDefinition)
        {
            return deckDefinition.PromoCardDefinitions.Where((d) =>
                DeckDefinition.AvailablePromos.Contains(d.PromoIdentifier) && !ExcludedVariants.Contains(d.PromoIdentifier)
            );
        }

        [UsedImplicitly]
        public static IEnumerable<CardDefinition> UnlockedPromosForDeck(DeckDefinition deckDefinition)
        {
            IEnumerable<CardDefinition> all = AvailableVariantsForDeck(deckDefinition);
            return all.Where((d) => IsPromoUnlocked(d.PromoIdentifier) );
        }
        #region Cheat

        [UsedImplicitly]
        public static bool UnlockVariant([NotNull] string identifier, bool withCheat, bool unlocked = true )
        {
            var result = false;
            string key = null;
            // With withCheat, the cheat flag is set only if CanUnlockVariantWithCheat allows it,
            // but clearing (unlocked false) always goes through; the normal flag is written
            // unconditionally. Returns false only when nothing was saved.
            if (withCheat)
            {
                if (!unlocked || PromoHelper.CanUnlockVariantWithCheat(identifier))
                {
                    key = identifier + GameConstants.VariantCheatCodeEnteredKeySuffix;
                }
            }
            else
            {
                key = identifier + GameController.HasPromoCardBeenUnlockedString;
            }

            if (key != null)
            {
                PlayerPrefsX.SetBool(key, unlocked);
                PlayerPrefsX.Save();
                result = true;
            }
            return result;
        }
        [UsedImplicitly]
        public static bool CanUnlockVariantWithCheat([NotNull] string identifier)
        {
            var result = true;
            // Identifiers with no entry in the table can always be cheat-unlocked; listed ones
            // only once the local current time reaches their entry.
            if (GameConstants.VariantCheatAvailableDates.ContainsKey(identifier))
            {
                var date = GameConstants.VariantCheatAvailableDates[identifier];
                result = date <= DateTime.Now;
            }
            return result;
        }
        #endregion Cheat

        #region Multiplayer

        [UsedImplicitly]
        public static bool CanUnlockPromoCardNow([NotNull] Card promoCard)
        {
            var result = true;
            // In a multiplayer room, a hero's promo can be unlocked only by the player controlling
            // that hero; non-hero owners skip this check, but excluded variants are refused in
            // every case.
            if (MultiplayerManager.IsInRoom && promoCard.Owner.IsHero)
            {
                result = MultiplayerManager.IsControllingHero(promoCard.Owner.Identifier);
            }
            result &= !ExcludedVariants.Contains(promoCard.PromoIdentifierOrIdentifier);
            return result;
        }
        #endregion

        [UsedImplicitly]
        public static Dictionary<CardDefinition, bool> GetAllAvailableVariants(bool allowCheatCode = true)
        {
            var result = new Dictionary<CardDefinition, bool>();
            // Decks are visited in identifier order, and each available variant maps to its unlock
            // state.
            var decks = DLCHelper.AllPlayableDeckIdentifiers.OrderBy(i => i)
                .Select(DeckDefinitionCache.GetDeckDefinition);
            foreach (var deckDefinition in decks)
            {
                var variants = PromoHelper.AvailableVariantsForDeck(deckDefinition);
                foreach (var variant in variants)
                {
                    result[variant] = PromoHelper.IsPromoUnlocked(variant.PromoIdentifier, allowCheatCode);
                }
            }
            return result;
        }

        [UsedImplicitly]
        public static Dictionary<string, object> GetPromoIdentifiersDictionary([CanBeNull] string deckIdentifier, [CanBeNull] string promoIdentifier)
        {
            var d = new Dictionary<string, object>();
            if (!String.IsNullOrEmpty(promoIdentifier))
            {
                // Maps the deck identifier to the chosen promo; for TheSentinels, each real promo
                // card also maps its own identifier to its promo identifier. A null or empty promo
                // yields an empty dictionary.
                d[deckIdentifier] = promoIdentifier;
                if (deckIdentifier == "TheSentinels")
                {
                    var deck = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
                    foreach (var promoDefinition in deck.PromoCardDefinitions.Where((definition) => definition.IsRealCard))
                    {
                        d[promoDefinition.Identifier] = promoDefinition.PromoIdentifier;
                    }
                }
            }
            return d;
        }

        [UsedImplicitly]
        public static IEnumerable<CardDefinition> GetAllPossibleVariantCardsInDeck([CanBeNull] string deckIdentifier)
        {
            var deck = DeckDefinitionCache.GetDeckDefinition(deckIdentifier);
            // Unlike AvailableVariantsForDeck, returns every promo definition with no availability
            // or exclusion filter.
            return deck.PromoCardDefinitions;
        }
    }
}
