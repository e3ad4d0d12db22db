/*
 * Reads one deck's metadata and card definitions from JSON and exposes them through read-only
 * properties. A deck comes either from an identifier, whose embedded text resource is read and
 * parsed, or from a JSON object that is already parsed, the form used for nested subdecks. Both
 * constructors end in LoadJSON(JSONObject), which fills every property and builds CardDefinition
 * objects that get this deck as their owner. Each "subdecks" entry is turned into its own
 * DeckDefinition the same way, so loading recurses. All setters are private, so values are fixed
 * once construction finishes.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Reflection;
using System.Linq;
using System.IO;

namespace Handelabra.Sentinels.Engine.Model
{
    public class DeckDefinition
    {
        /// <summary>
        /// Static catalogues of deck identifiers, one array per kind of deck; they are public,
        /// non-readonly arrays, so any caller can replace or change them.
        /// </summary>
        public static string[] AvailableEnvironments = new[] { "TheBlock", "TheCourtOfBlood", "DokThorathCapital", "TheEnclaveOfTheEndlings", "TheFinalWasteland", "FreedomTower", "InsulaPrimalis", "MMFFCC", "Magmaria", "Megalopolis", "MobileDefensePlatform", "OmnitronIV", "PikeIndustrialComplex", "RealmOfDiscord", "RookCity", "RuinsOfAtlantis", "SilverGulch1883", "TheTempleOfZhuLong", "TimeCataclysm", "TombOfAnubis", "WagnerMarsBase" };

        public static string[] AvailableHeroes = new[] { "AbsoluteZero", "TheArgentAdept", "Bunker", "CaptainCosmic", "ChronoRanger", "Expatriette", "Fanatic", "Guise", "Haka", "Knyfe", "Legacy", "MrFixer", "TheNaturalist", "NightMist", "OmnitronX", "Parse", "Ra", "TheScholar", "TheSentinels", "Setback", "SkyScraper", "Tachyon", "Tempest", "Unity", "TheVisionary", "TheWraith" };

        public static string[] AvailableVillains = new[] { "AkashBhuta", "Ambuscade", "Apostate", "BaronBlade", "LaCapitan", "TheChairman", "Chokepoint", "CitizenDawn", "Deadline", "TheDreamer", "TheEnnead", "GloomWeaver", "GrandWarlordVoss", "Infinitor", "IronLegacy", "KaargraWarfang", "Kismet", "TheMatriarch", "MissInformation", "Omnitron", "PlagueRat", "Progeny", "Spite", "WagerMaster" };

        /// <summary>
        /// Team variants of villains carry a "Team" suffix, so "AmbuscadeTeam" is a separate entry
        /// from "Ambuscade" in AvailableVillains.
        /// </summary>
        public static string[] AvailableVillainTeamMembers = new[] { "AmbuscadeTeam", "BaronBladeTeam", "BiomancerTeam", "BugbearTeam", "LaCapitanTeam", "CitizensHammerAndAnvilTeam", "ErmineTeam", "FrictionTeam", "FrightTrainTeam", "GreazerTeam", "MissInformationTeam", "TheOperativeTeam", "PlagueRatTeam", "ProletariatTeam", "SergeantSteelTeam" };

        public static string[] AvailablePromos = new[] { "AbsoluteZeroFreedomSixCharacter", "AdamantSentinelsInstructions", "AmericasGreatestLegacyCharacter", "BunkerFreedomSixCharacter", "CaptainCosmicRequitalCharacter", "ChronoRangerBestOfTimesCharacter", "CosmicOmnitronCharacter", "DarkVisionaryCharacter", "DarkWatchExpatrietteCharacter", "DarkWatchMrFixerCharacter", "DarkWatchNightMistCharacter", "DarkWatchSetbackCharacter", "DarkConductorArgentAdeptCharacter", "TheEternalHakaCharacter", "ExtremistSkyScraperNormalCharacter", "FreedomFiveAbsoluteZeroCharacter", "FreedomFiveBunkerCharacter", "FreedomFiveLegacyCharacter", "FreedomFiveTachyonCharacter", "FreedomFiveWraithCharacter", "FugueStateParseCharacter", "GloomWeaverSkinWalkerCharacter", "GIBunkerCharacter", "HeroicInfinitorCharacter", "TheHuntedNaturalistCharacter", "KnyfeRogueAgentCharacter", "RaHorusOfTwoHorizonsCharacter", "MadBomberBladeCharacter", "OmnitronUCharacter", "PrimeWardensArgentAdeptCharacter", "PrimeWardensCaptainCosmicCharacter", "PrimeWardensFanaticCharacter", "PrimeWardensHakaCharacter", "PrimeWardensTempestCharacter", "RaSettingSunCharacter", "RedeemerFanaticCharacter", "RookCityWraithCharacter", "SantaGuiseCharacter", "TheScholarOfTheInfiniteCharacter", "SpiteAgentOfGloomCharacter", "TheSuperScientificTachyonCharacter", "TermiNationAbsoluteZeroCharacter", "TermiNationBunkerCharacter", "TermiNationUnityCharacter", "TachyonFreedomSixCharacter", "TempestFreedomSixCharacter", "TricksterKismetCharacter", "UnityFreedomSixCharacter", "TheVisionaryUnleashedCharacter", "TheWraithFreedomSixCharacter", "XtremePrimeWardensArgentAdeptCharacter", "XtremePrimeWardensCaptainCosmicCharacter", "XtremePrimeWardensFanaticCharacter", "XtremePrimeWardensHakaCharacter", "XtremePrimeWardensTempestCharacter", "YoungLegacyCharacter" };

        /// <summary>
        /// Builds the deck from its embedded resource; if the resource can't be found, an error is
        /// logged and the properties and card lists stay unset, so CardDefinitions then returns
        /// null.
        /// </summary>
        public DeckDefinition(string identifier)
        {
            Initialize(identifier);
        }

        /// <summary>
        /// Builds the deck from a parsed JSON object with no resource lookup; Identifier comes only
        /// from the object's "identifier" key, since nothing sets it beforehand.
        /// </summary>
        public DeckDefinition(JSONObject jsonObject)
        {
            LoadJSON(jsonObject);
        }

        private void Initialize(string identifier)
        {
            // Set before LoadJSON runs, so this value wins over any "identifier" key inside the
            // resource's JSON.
            Identifier = identifier;

            string deckListName = string.Format("{0}DeckList", identifier);

            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // For example, identifier "Legacy" gives
            // "Handelabra.Sentinels.Engine.DeckLists.LegacyDeckList.txt"; the file has to be
            // compiled in as an embedded resource under exactly that name.
            string resourcePath = string.Format("Handelabra.Sentinels.Engine.DeckLists.{0}.txt", deckListName);

            Stream resourceStream = thisAssembly.GetManifestResourceStream(resourcePath);

            if (resourceStream != null)
            {
                string jsonText = null;
                // Disposing the reader also closes resourceStream, so the stream is not used again
                // after this block.
                using (StreamReader reader = new StreamReader(resourceStream))
                {
                    jsonText = reader.ReadToEnd();
                }
                if (jsonText != null)
                {
                    LoadJSON(jsonText);
                }
                else
                {
                    Log.Error("DeckDefinition could not load JSON from resource");
                }
            }
            else
            {
                Log.Error("DeckDefinition could not load resource named: " + resourcePath + ". Did you set the Build Action to EmbeddedResource?");
            }
        }

        private void LoadJSON(string jsonText)
        {
            JSONObject jsonObject = JSONObject.Parse(jsonText);
            LoadJSON(jsonObject);
        }

        /// <summary>
        /// Reads the deck fields from jsonObject; "name", "kind" and "cards" are read with no
        /// ContainsKey check, while every other key is optional and falls back to a default.
        /// </summary>
        private void LoadJSON(JSONObject jsonObject)
        {
            Name = jsonObject.GetString("name");
            // The explicit identifier from the string constructor takes priority; the JSON key
            // only fills Identifier when it is still null.
            if (Identifier == null && jsonObject.ContainsKey("identifier"))
            {
                Identifier = jsonObject.GetString("identifier");
            }
            // SortName and ShortName both start as Name and are only replaced when their own keys
            // are present.
            SortName = Name;
            if (jsonObject.ContainsKey("sortName"))
            {
                SortName = jsonObject.GetString("sortName");
            }
            ShortName = Name;
            if (jsonObject.ContainsKey("shortName"))
            {
                ShortName = jsonObject.GetString("shortName");
            }
            string kindString = jsonObject.GetString("kind");
            // Enum.Parse is case-sensitive and throws ArgumentException when kindString is not a
            // DeckKind member name, so "kind" must read "Hero", "VillainTeam" and so on exactly.
            Kind = (DeckKind)Enum.Parse(typeof(DeckKind), kindString);
            if (jsonObject.ContainsKey("expansionIdentifier"))
            {
                ExpansionIdentifier = jsonObject.GetString("expansionIdentifier");
            }

            JSONArray cards = jsonObject.GetArray("cards");
            // A new list is made on every call, so cards from any earlier load are dropped instead
            // of merged.
            _cardDefinitions = new List<CardDefinition>();
            foreach (JSONValue jsonValue in cards)
            {
                // Passing this lets each card refer back to the deck that defines it.
                CardDefinition card = new CardDefinition(jsonValue.Obj, this);
                _cardDefinitions.Add(card);
            }

            // Always created, even when the key is absent, so InitialCardIdentifiers gives an
            // empty sequence rather than null.
            _initialCardIdentifiers = new List<string>();
            if (jsonObject.ContainsKey("initialCardIdentifiers"))
            {
                JSONArray initialCardIdentifiers = jsonObject.GetArray("initialCardIdentifiers");
                foreach (JSONValue jsonValue in initialCardIdentifiers)
                {
                    _initialCardIdentifiers.Add(jsonValue.Str);
                }
            }

            _initialOffToTheSideCardIdentifiers = new List<string>();
            if (jsonObject.ContainsKey("initialOffToTheSideCardIdentifiers"))
            {
                JSONArray initialOffToTheSideCardIdentifiers = jsonObject.GetArray("initialOffToTheSideCardIdentifiers");
                foreach (JSONValue jsonValue in initialOffToTheSideCardIdentifiers)
                {
                    _initialOffToTheSideCardIdentifiers.Add(jsonValue.Str);
                }
            }

            // Promo cards are kept apart from _cardDefinitions and are only exposed through
            // PromoCardDefinitions.
            _promoCardDefinitions = new List<CardDefinition>();
            if (jsonObject.ContainsKey("promoCards"))
            {
                JSONArray cardsToAddOnPromotionArray = jsonObject.GetArray("promoCards");

                foreach (JSONValue jsonValue in cardsToAddOnPromotionArray)
                {
                    CardDefinition card = new CardDefinition(jsonValue.Obj, this);
                    _promoCardDefinitions.Add(card);
                }
            }

            // Unlike the other lists, _subDeckDefinitions is only created here, so a deck without
            // "subdecks" returns null from SubDecks, not an empty sequence.
            if (jsonObject.ContainsKey("subdecks"))
            {
                JSONArray subdecks = jsonObject.GetArray("subdecks");
                _subDeckDefinitions = new List<DeckDefinition>();
                foreach (JSONValue v in subdecks)
                {
                    // The subdeck's own LoadJSON runs first and, if it has no nested "subdecks",
                    // sets IsSubDeck to false; the assignment after it must stay after the
                    // constructor call so that it overwrites that value with true.
                    DeckDefinition subdeck = new DeckDefinition(v.Obj);
                    subdeck.IsSubDeck = true;
                    _subDeckDefinitions.Add(subdeck);
                }
            }
            else
            {
                // A deck that has subdecks never sets IsSubDeck itself, so it keeps whatever value
                // it had, false on a new object, unless its parent sets it to true.
                IsSubDeck = false;
            }
            if (jsonObject.ContainsKey("backgroundColor"))
            {
                BackgroundColor = jsonObject.GetString("backgroundColor");
            }
            if(jsonObject.ContainsKey("supportsPromoSwapping"))
            {
                // Defaults to false below when the key is missing.
                SupportsPromoSwapping = jsonObject.GetBoolean("supportsPromoSwapping");
            }
            else
            {
                SupportsPromoSwapping = false;
            }
            if(jsonObject.ContainsKey("isPlural"))
            {
                // With no "isPlural" key, IsPlural stays at the bool default of false.
                IsPlural = jsonObject.GetBoolean("isPlural");
            }
            if (jsonObject.ContainsKey("difficulty"))
            {
                // The JSON number is narrowed to float; with no "difficulty" key, Difficulty stays
                // null, so a missing rating can be told apart from a rating of zero.
                Difficulty = (float)jsonObject.GetNumber("difficulty");
            }

        }

        public string BackgroundColor { get; private set; }

        /// <summary>
        /// Returns the list that LoadJSON built, typed as IEnumerable so callers can't add to it
        /// through this property.
        /// </summary>
        public IEnumerable<CardDefinition> CardDefinitions
        {
            get
            {
                return this._cardDefinitions;
            }
        }

        /// <summary>
        /// Null unless the deck's JSON has a "difficulty" key.
        /// </summary>
        public float? Difficulty { get; private set; }

        public string ExpansionIdentifier { get; private set; }

        /// <summary>
        /// Either the identifier passed to the string constructor or, for decks built from JSON,
        /// the "identifier" key; it stays null when neither applies.
        /// </summary>
        public string Identifier { get; private set; }

        public IEnumerable<string> InitialCardIdentifiers
        {
            get
            {
                return this._initialCardIdentifiers;
            }
        }

        public IEnumerable<string> InitialOffToTheSideCardIdentifiers
        {
            get
            {
                return this._initialOffToTheSideCardIdentifiers;
            }
        }

        public bool IsEnvironment
        {
            get
            {
                return Kind == DeckKind.Environment;
            }
        }

        public bool IsHero
        {
            get
            {
                return Kind == DeckKind.Hero;
            }
        }

        /// <summary>
        /// Counts villain teams as villains too, so IsVillain and IsVillainTeam are both true for a
        /// VillainTeam deck.
        /// </summary>
        public bool IsVillain
        {
            get
            {
                return Kind == DeckKind.Villain || IsVillainTeam;
            }
        }

        public bool IsVillainTeam
        {
            get
            {
                return Kind == DeckKind.VillainTeam;
            }
        }

        /// <summary>
        /// True only for decks built as entries of a parent's "subdecks" array.
        /// </summary>
        public bool IsSubDeck { get; private set; }

        public DeckKind Kind { get; private set; }

        public string Name { get; private set; }

        public string ShortName { get; private set; }

        public bool IsPlural { get; private set; }

        public IEnumerable<CardDefinition> PromoCardDefinitions
        {
            get
            {
                return this._promoCardDefinitions;
            }
        }

        public string SortName { get; private set; }

        /// <summary>
        /// Null when the JSON had no "subdecks" key, so check for null before enumerating.
        /// </summary>
        public IEnumerable<DeckDefinition> SubDecks
        {
            get
            {
                return this._subDeckDefinitions;
            }
        }

        public bool SupportsPromoSwapping { get; private set; }

        public override string ToString()
        {
            // Lists the cards as well as the name; this fails with a null reference if loading
            // stopped before _cardDefinitions was built.
            return string.Format("[DeckDefinition: Name={0}, CardDefinitions={1}]", Name, CardDefinitions.ToRecursiveString(", "));
        }

        private List<CardDefinition> _cardDefinitions;

        private List<string> _initialCardIdentifiers;

        private List<string> _initialOffToTheSideCardIdentifiers;

        private List<CardDefinition> _promoCardDefinitions;

        private List<DeckDefinition> _subDeckDefinitions;

        /// <summary>
        /// Member names must match the "kind" strings in the deck JSON, because LoadJSON converts
        /// those strings with Enum.Parse.
        /// </summary>
        public enum DeckKind
        {
            Environment,
            Hero,
            Villain,
            Other,
            VillainTeam
        }
    }
}
