/*
 * Holds the definition of one card, built entirely in the constructor from a parsed JSON object
 * and a reference to the deck definition that owns it. The constructor reads the JSON keys in a
 * fixed order. It fills private lists through the LoadStrings and LoadIncapacitatedAbilities
 * helpers, and fills scalar properties through the GetString and GetInteger helpers, which return
 * null for absent keys. Most optional keys leave their property at the type default of null, false
 * or an empty list, but a few get explicit defaults: IsRealCard and FlippedShowHitPoints become
 * true, and flipped keywords copy the normal keywords. Afterwards the state is exposed through
 * getters with private setters, through IEnumerable views over the lists, and through a few
 * derived properties that fall back from promo values to the normal ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;

namespace Handelabra.Sentinels.Engine.Model
{
    public class CardDefinition
    {
        /// <summary>
        /// Lower-case keyword string constants. Several contain spaces or a dot, so comparisons
        /// against them must match the full text exactly. KEYWORD_TITLE also doubles as the JSON
        /// key that the constructor reads the card title from.
        /// </summary>
        public const string KEYWORD_BURST = "burst";
        public const string KEYWORD_CITIZEN = "citizen";
        public const string KEYWORD_COMPONENT = "component";
        public const string KEYWORD_DEVICE = "device";
        public const string KEYWORD_DRONE = "drone";
        public const string KEYWORD_EQUIPMENT = "equipment";
        public const string KEYWORD_LIMITED = "limited";
        public const string KEYWORD_MINION = "minion";
        public const string KEYWORD_MODE = "mode";
        public const string KEYWORD_MODULE = "module";
        public const string KEYWORD_ONE_SHOT = "one-shot";
        public const string KEYWORD_ONGOING = "ongoing";
        public const string KEYWORD_RELIC = "relic";
        public const string KEYWORD_CULTIST = "cultist";
        public const string KEYWORD_SPELL = "spell";
        public const string KEYWORD_THORATHIAN = "thorathian";
        public const string KEYWORD_FLAGSHIP = "flagship";
        public const string KEYWORD_DREADNAUGHT = "dreadnaught";
        public const string KEYWORD_COVER = "cover";
        public const string KEYWORD_GUNMAN = "gunman";
        public const string KEYWORD_TIME_PORTAL = "time portal";
        public const string KEYWORD_TRAP = "trap";
        public const string KEYWORD_MECHANICAL_GOLEM = "mechanical golem";
        public const string KEYWORD_DRUG = "drug";
        public const string KEYWORD_VICTIM = "victim";
        public const string KEYWORD_VAT = "vat";
        public const string KEYWORD_RAT = "rat";
        public const string KEYWORD_STYLE = "style";
        public const string KEYWORD_TOOL = "tool";
        public const string KEYWORD_AMMO = "ammo";
        public const string KEYWORD_GUN = "gun";
        public const string KEYWORD_FOWL = "fowl";
        public const string KEYWORD_COHORT = "cohort";
        public const string KEYWORD_PRIMEVAL_LIMB = "primeval limb";
        public const string KEYWORD_DOMAIN = "domain";
        public const string KEYWORD_UNDERBOSS = "underboss";
        public const string KEYWORD_THUG = "thug";
        public const string KEYWORD_TREASURE = "treasure";
        public const string KEYWORD_TRIAL = "trial";
        public const string KEYWORD_DEMON = "demon";
        public const string KEYWORD_INSTRUMENT = "instrument";
        public const string KEYWORD_MELODY = "melody";
        public const string KEYWORD_HARMONY = "harmony";
        public const string KEYWORD_RHYTHM = "rhythm";
        public const string KEYWORD_VOODOO_PIN = "voodoo pin";
        public const string KEYWORD_ZOMBIE = "zombie";
        public const string KEYWORD_DISTORTION = "distortion";
        public const string KEYWORD_PROJECTION = "projection";
        public const string KEYWORD_ELEMENTAL = "elemental";
        public const string KEYWORD_DIVERSION = "diversion";
        public const string KEYWORD_CLUE = "clue";
        public const string KEYWORD_ANOMALY = "anomaly";
        public const string KEYWORD_AGENT = "agent";
        public const string KEYWORD_INMATE = "inmate";
        public const string KEYWORD_PLATING = "plating";
        public const string KEYWORD_CREW = "crew";
        public const string KEYWORD_BOUNTY = "bounty";
        public const string KEYWORD_JINX = "jinx";
        public const string KEYWORD_LUCKY = "lucky";
        public const string KEYWORD_CONSTRUCT = "construct";
        public const string KEYWORD_CATASTROPHE = "catastrophe";
        public const string KEYWORD_SCION = "scion";
        public const string KEYWORD_TITLE = "title";
        public const string KEYWORD_LINK = "link";
        public const string KEYWORD_TINY = "tiny";
        public const string KEYWORD_CIVILIAN = "civilian";
        public const string KEYWORD_GLADIATOR = "gladiator";
        public const string KEYWORD_CONDITION = "condition";
        public const string KEYWORD_MANIFESTATION = "manifestation";
        public const string KEYWORD_NEMESIS = "nemesis";
        public const string KEYWORD_SURGE = "surge";
        public const string KEYWORD_CLONE = "clone";
        public const string KEYWORD_SIGNATURE = "signature";
        public const string KEYWORD_FLESHCHILD = "fleshchild";
        public const string KEYWORD_VAMPIRE = "vampire";
        public const string KEYWORD_HANDLER = "handler";
        public const string KEYWORD_ATTRACTION = "attraction";
        public const string KEYWORD_FORM = "form";
        public const string KEYWORD_STRUCTURE = "structure";
        public const string KEYWORD_LEVEL = "level";
        public const string KEYWORD_ROOM = "room";
        public const string KEYWORD_SNARE = "snare";
        public const string KEYWORD_HUNTER_TECH = "hunter tech";
        public const string KEYWORD_MAGMA_CRYSTAL = "magma crystal";
        public const string KEYWORD_MAGMARIAN = "magmarian";
        public const string KEYWORD_POSITION = "position";
        public const string KEYWORD_TRIBUNAL_AI = "tribunal a.i.";
        public const string KEYWORD_SOFTWARE = "software";
        public const string KEYWORD_HARDWARE = "hardware";
        public const string KEYWORD_CONCEPT = "concept";
        public const string KEYWORD_FRAGMENT = "fragment";

        /// <summary>
        /// One entry of the activatableAbilities JSON array, holding its name and text. Either
        /// field is null when its key is missing from the entry object.
        /// </summary>
        public struct ActivatableAbilityDefinition
        {
            public string Name;
            public string Text;
        }

        /// <summary>
        /// One quote read from the flavorQuotes array. CardOrDeckIdentifier comes from the entry's
        /// identifier key. OmitQuotationMarks stays false unless the entry sets omitQuotationMarks.
        /// </summary>
        public struct FlavorQuote
        {
            public string CardOrDeckIdentifier;
            public string Name;
            public string Text;
            public bool OmitQuotationMarks;
        }

        /// <summary>
        /// One incapacitated ability. When the JSON gives the ability as a plain string, ButtonText
        /// equals Text. When it is an object, the two come from its text and buttonText keys, and
        /// each is null if its key is absent.
        /// </summary>
        public struct IncapacitatedAbilityDefinition
        {
            public string Text;
            public string ButtonText;
        }

        /// <summary>
        /// One token pool read from tokenPools. InitialValue is 0 unless initialValue is given,
        /// while MinimumValue and MaximumValue stay null when their keys are absent, so a null
        /// bound means that bound was not specified.
        /// </summary>
        public struct TokenPoolDefinition
        {
            public string Identifier;
            public string Name;
            public int InitialValue;
            public int? MinimumValue;
            public int? MaximumValue;
            public string Color;
        }

        #region Private class members

        /// <summary>
        /// The card's "Advanced" icons.
        /// </summary>
        List<string> _advancedIcons = new List<string>();

        /// <summary>
        /// The card's body.
        /// </summary>
        List<string> _body = new List<string>();

        /// <summary>
        /// Quotes in the order they appear in the flavorQuotes array; array elements that are not
        /// objects are skipped.
        /// </summary>
        List<FlavorQuote> _flavorQuotes = new List<FlavorQuote>();

        /// <summary>
        /// The card's flipped "Advanced" icons.
        /// </summary>
        List<string> _flippedAdvancedIcons = new List<string>();

        /// <summary>
        /// The card's flipped "Challenge" icons.
        /// </summary>
        List<string> _flippedChallengeIcons = new List<string>();

        /// <summary>
        /// The card's flipped body.
        /// </summary>
        List<string> _flippedBody = new List<string>();

        /// <summary>
        /// The card's flipped gameplay items.
        /// </summary>
        List<string> _flippedGameplay = new List<string>();

        /// <summary>
        /// The card's flipped icons.
        /// </summary>
        List<string> _flippedIcons = new List<string>();

        /// <summary>
        /// The card's flipped keywords.
        /// </summary>
        List<string> _flippedKeywords = new List<string>();

        /// <summary>
        /// The card's gameplay.
        /// </summary>
        List<string> _gameplay = new List<string>();

        /// <summary>
        /// The card's icons.
        /// </summary>
        List<string> _icons = new List<string>();

        /// <summary>
        /// The card's incapacitated abilities.
        /// </summary>
        List<IncapacitatedAbilityDefinition> _incapacitatedAbilities = new List<IncapacitatedAbilityDefinition>();
        /// <summary>
        /// Same shape as the regular incapacitated abilities but loaded from the
        /// foilIncapacitatedAbilities key.
        /// </summary>
        List<IncapacitatedAbilityDefinition> _foilIncapacitatedAbilities = new List<IncapacitatedAbilityDefinition>();

        /// <summary>
        /// Filled from the activatableAbilities array; this list is handed out as-is by the
        /// ActivatableAbilities property rather than as a read-only IEnumerable.
        /// </summary>
        List<ActivatableAbilityDefinition> _activatableAbilities = new List<ActivatableAbilityDefinition>();

        /// <summary>
        /// The card's keywords.
        /// </summary>
        List<string> _keywords = new List<string>();

        /// <summary>
        /// The card's nemesis identifiers.
        /// </summary>
        List<string> _nemesisIdentifiers = new List<string>();

        /// <summary>
        /// The card's powers.
        /// </summary>
        List<string> _powers = new List<string>();

        // the card's flipped powers
        List<string> _flippedPowers = new List<string>();

        /// <summary>
        /// The card's setup items.
        /// </summary>
        List<string> _setup = new List<string>();

        /// <summary>
        /// The card's magic numbers used in text.
        /// </summary>
        List<int> _magicNumbers = new List<int>();

        /// <summary>
        /// The card's footer body.
        /// </summary>
        List<string> _footerBody = new List<string>();

        /// <summary>
        /// The card's token pool definitions.
        /// </summary>
        List<TokenPoolDefinition> _tokenPools = new List<TokenPoolDefinition>();

        /// <summary>
        /// Whole numbers from the extraConfirmationIndices array, kept in JSON order; each value
        /// passes through an int cast, so any fraction is dropped.
        /// </summary>
        List<int> _extraConfirmationIndices = new List<int>();

        /// <summary>
        /// This list and the three challenge lists below are only loaded when the JSON has a
        /// challengeTitle key; otherwise they stay empty.
        /// </summary>
        List<string> _challengeIcons = new List<string>();

        List<string> _challengeText = new List<string>();

        List<string> _flippedChallengeText = new List<string>();

        #endregion //Private class members

        /// <summary>
        /// Builds the whole definition in one pass. The order of steps matters in one place:
        /// keywords must be loaded before the flippedKeywords fallback copies them. Identifier,
        /// title and count are read directly, without the presence checks used for the optional
        /// keys below.
        /// </summary>
        public CardDefinition(JSONObject jsonObject, DeckDefinition parentDeck)
        {
            Identifier = jsonObject.GetString("identifier");
            // Regex.Unescape turns escape sequences in the stored text, such as a backslash
            // followed by n, into the characters they stand for.
            Title = Regex.Unescape(jsonObject.GetString(KEYWORD_TITLE));
            // The JSON number goes through an int cast, so a stored 2.0 becomes 2 and any
            // fractional part is dropped.
            Count = (int)jsonObject.GetNumber("count");
            ParentDeck = parentDeck;
            // Each LoadStrings call accepts either an array of strings or a single string for its
            // key, and adds nothing when the key is absent.
            this.LoadStrings(jsonObject, "keywords", _keywords);
            this.LoadStrings(jsonObject, "nemesisIdentifiers", _nemesisIdentifiers);
            this.LoadStrings(jsonObject, "powers", _powers);
            this.LoadStrings(jsonObject, "flippedPowers", _flippedPowers);
            // Regular and foil incapacitated abilities are read by the same helper into separate
            // lists.
            this.LoadIncapacitatedAbilities(jsonObject, "incapacitatedAbilities", _incapacitatedAbilities);
            this.LoadIncapacitatedAbilities(jsonObject, "foilIncapacitatedAbilities", _foilIncapacitatedAbilities);
            this.LoadStrings(jsonObject, "icons", _icons);
            this.LoadStrings(jsonObject, "advancedIcons", _advancedIcons);
            this.LoadStrings(jsonObject, "body", _body);

            // Left null when the key is absent, so callers can distinguish a missing shared
            // identifier.
            if (jsonObject.ContainsKey("sharedIdentifier"))
            {
                this.SharedIdentifier = jsonObject.GetString("sharedIdentifier");
            }

            if (jsonObject.ContainsKey("character"))
            {
                this.IsCharacter = jsonObject.GetBoolean("character");
            }

            // Unlike the other boolean flags, IsRealCard defaults to true, so only cards that
            // explicitly set isReal to false are marked as not real.
            if (jsonObject.ContainsKey("isReal"))
            {
                this.IsRealCard = jsonObject.GetBoolean("isReal");
            }
            else
            {
                this.IsRealCard = true;
            }

            // HitPoints stays null when the key is absent, which separates cards without hit
            // points from cards with zero.
            if (jsonObject.ContainsKey("hitpoints"))
            {
                this.HitPoints = (int)jsonObject.GetNumber("hitpoints");
            }

            // GetString returns null for a missing key, so FlavorText is null rather than empty
            // when the card has none.
            this.FlavorText = this.GetString(jsonObject, "flavorText");

            if (jsonObject.ContainsKey("flavorQuotes"))
            {
                // The null check covers a flavorQuotes value that is not an array, in which case
                // no quotes are loaded.
                var flavorQuotes = jsonObject.GetArray("flavorQuotes");
                if (flavorQuotes != null)
                {
                    foreach (var flavorQuoteValue in flavorQuotes)
                    {
                        // Only object elements produce a quote; any other element type has a null
                        // Obj and is skipped.
                        var flavorQuoteJson = flavorQuoteValue.Obj;
                        if (flavorQuoteJson != null)
                        {
                            FlavorQuote flavorQuote = new FlavorQuote();
                            flavorQuote.CardOrDeckIdentifier = this.GetString(flavorQuoteJson, "identifier");
                            flavorQuote.Name = this.GetString(flavorQuoteJson, "name");
                            flavorQuote.Text = this.GetString(flavorQuoteJson, "text");
                            if (flavorQuoteJson.ContainsKey("omitQuotationMarks"))
                            {
                                flavorQuote.OmitQuotationMarks = flavorQuoteJson.GetBoolean("omitQuotationMarks");
                            }
                            _flavorQuotes.Add(flavorQuote);
                        }
                    }
                }
            }

            if (jsonObject.ContainsKey("flavorSprite"))
            {
                this.FlavorSprite = jsonObject.GetBoolean("flavorSprite");
            }

            this.FlavorReference = this.GetString(jsonObject, "flavorReference");
            this.LoadStrings(jsonObject, "setup", _setup);
            this.LoadStrings(jsonObject, "gameplay", _gameplay);
            this.Advanced = this.GetString(jsonObject, "advanced");

            // FlippedHitPoints follows the same null-when-absent rule as HitPoints.
            if (jsonObject.ContainsKey("flippedHitpoints"))
            {
                this.FlippedHitPoints = (int)jsonObject.GetNumber("flippedHitpoints");
            }
            // Showing hit points on the flipped side defaults to true, so JSON only needs
            // flippedShowHitpoints to hide them.
            if (jsonObject.ContainsKey("flippedShowHitpoints"))
            {
                this.FlippedShowHitPoints = jsonObject.GetBoolean("flippedShowHitpoints");
            }
            else
            {
                FlippedShowHitPoints = true;
            }

            this.LoadStrings(jsonObject, "flippedBody", _flippedBody);
            this.LoadStrings(jsonObject, "flippedGameplay", _flippedGameplay);
            this.FlippedAdvanced = this.GetString(jsonObject, "flippedAdvanced");
            this.LoadStrings(jsonObject, "flippedIcons", _flippedIcons);
            this.LoadStrings(jsonObject, "flippedAdvancedIcons", _flippedAdvancedIcons);

            // The fallback copies the keyword list as it stands at this point. A card with
            // keywords ["ongoing"] and no flippedKeywords key therefore gets ["ongoing"] on both
            // sides, and the two lists are independent afterwards.
            if (jsonObject.ContainsKey("flippedKeywords"))
            {
                this.LoadStrings(jsonObject, "flippedKeywords", _flippedKeywords);
            }
            else
            {
                // flipped keywords defaults to normal keywords, if not specified
                _flippedKeywords.AddRange(_keywords);
            }
            // All six of these values are null when their keys are absent; PromoIdentifier and
            // PromoTitle feed the fallback properties further down.
            this.PromoIdentifier = this.GetString(jsonObject, "promoIdentifier");
            this.PromoTitle = this.GetString(jsonObject, "promoTitle");
            this.HitPointsText = this.GetString(jsonObject, "hitpointsText");
            this.BackgroundColor = this.GetString(jsonObject, "backgroundColor");
            this.FoilBackgroundColor = this.GetString(jsonObject, "foilBackgroundColor");
            this.HitPointsColor = this.GetString(jsonObject, "hitpointsColor");

            // Complexity and Difficulty stay null unless present, and are narrowed from the JSON
            // number to float.
            if (jsonObject.ContainsKey("complexity"))
                Complexity = (float)jsonObject.GetNumber("complexity");

            if (jsonObject.ContainsKey("difficulty"))
                Difficulty = (float)jsonObject.GetNumber("difficulty");

            // OpeningLines is only created when the key exists, so it is null rather than empty
            // for cards without opening lines. Each entry of the nested object is copied as a
            // key-to-string pair.
            if (jsonObject.ContainsKey("openingLines"))
            {
                OpeningLines = new Dictionary<string, string>();
                var openingLines = jsonObject.GetObject("openingLines");
                foreach (var pair in openingLines)
                {
                    OpeningLines.Add(pair.Key, openingLines.GetString(pair.Key));
                }
            }

            if (jsonObject.ContainsKey("activatableAbilities"))
            {
                // As with flavor quotes, a non-array value yields nothing and non-object elements
                // are skipped.
                var activatableAbilities = jsonObject.GetArray("activatableAbilities");
                if (activatableAbilities != null)
                {
                    foreach (var activatableAbilityValue in activatableAbilities)
                    {
                        var activatableAbilityJson = activatableAbilityValue.Obj;
                        if (activatableAbilityJson != null)
                        {
                            ActivatableAbilityDefinition activatableAbility = new ActivatableAbilityDefinition();
                            activatableAbility.Name = this.GetString(activatableAbilityJson, "name");
                            activatableAbility.Text = this.GetString(activatableAbilityJson, "text");
                            _activatableAbilities.Add(activatableAbility);
                        }
                    }
                }
            }

            if (jsonObject.ContainsKey("magicNumbers"))
            {
                var magicNumbers = jsonObject.GetArray("magicNumbers");
                if (magicNumbers != null)
                {
                    foreach (var item in magicNumbers)
                    {
                        // Each element is taken as a number and cast to int, so 3.0 is stored as
                        // 3.
                        _magicNumbers.Add((int)item.Number);
                    }
                }
            }

            // ItalicizeTitle defaults to false when the key is absent.
            if (jsonObject.ContainsKey("italicizeTitle"))
            {
                this.ItalicizeTitle = jsonObject.GetBoolean("italicizeTitle");
            }

            if (jsonObject.ContainsKey("footerTitle"))
            {
                // The footer title is unescaped the same way as the main title; it stays null when
                // absent.
                this.FooterTitle = Regex.Unescape(jsonObject.GetString("footerTitle"));
            }

            this.LoadStrings(jsonObject, "footerBody", _footerBody);

            if (jsonObject.ContainsKey("tokenPools"))
            {
                var tokenPools = jsonObject.GetArray("tokenPools");
                if (tokenPools != null)
                {
                    foreach (var tokenPoolValue in tokenPools)
                    {
                        // Unlike the quote and ability loops, each array element here always
                        // produces a definition; the element's Obj is used directly.
                        TokenPoolDefinition definition = new TokenPoolDefinition();
                        var tokenPoolJson = tokenPoolValue.Obj;

                        definition.Identifier = this.GetString(tokenPoolJson, "identifier");
                        definition.Name = this.GetString(tokenPoolJson, "name");
                        definition.InitialValue = 0;
                        definition.MinimumValue = this.GetInteger(tokenPoolJson, "minimumValue");
                        definition.MaximumValue = this.GetInteger(tokenPoolJson, "maximumValue");
                        definition.Color = this.GetString(tokenPoolJson, "color");

                        // initialValue is read only when present, so InitialValue keeps the 0 set
                        // above otherwise; a stored 5 gives InitialValue 5.
                        if (tokenPoolJson.ContainsKey("initialValue"))
                        {
                            definition.InitialValue = this.GetInteger(tokenPoolJson, "initialValue").Value;
                        }

                        _tokenPools.Add(definition);
                    }
                }
            }

            if (jsonObject.ContainsKey("kind"))
            {
                // The kind is lower-cased before matching, so "Hero" and "HERO" both map to Hero.
                // A value that matches none of the five names leaves OverrideKind null, the same
                // as an absent key.
                string kind = jsonObject.GetString("kind").ToLower();
                if (kind == "villain") this.OverrideKind = DeckDefinition.DeckKind.Villain;
                else if (kind == "villainteam") this.OverrideKind = DeckDefinition.DeckKind.VillainTeam;
                else if (kind == "hero") this.OverrideKind = DeckDefinition.DeckKind.Hero;
                else if (kind == "environment") this.OverrideKind = DeckDefinition.DeckKind.Environment;
                else if (kind == "other") this.OverrideKind = DeckDefinition.DeckKind.Other;
            }

            if (jsonObject.ContainsKey("flippedKind"))
            {
                // The flipped-side kind uses the same case-insensitive matching; it does not fall
                // back to the unflipped kind.
                string flippedKind = jsonObject.GetString("flippedKind").ToLower();
                if (flippedKind == "villain") this.OverrideFlippedKind = DeckDefinition.DeckKind.Villain;
                else if (flippedKind == "villainteam") this.OverrideFlippedKind = DeckDefinition.DeckKind.VillainTeam;
                else if (flippedKind == "hero") this.OverrideFlippedKind = DeckDefinition.DeckKind.Hero;
                else if (flippedKind == "environment") this.OverrideFlippedKind = DeckDefinition.DeckKind.Environment;
                else if (flippedKind == "other") this.OverrideFlippedKind = DeckDefinition.DeckKind.Other;
            }

            if (jsonObject.ContainsKey("extraConfirmationIndices"))
            {
                var extraConfirmationIndices = jsonObject.GetArray("extraConfirmationIndices");
                if (extraConfirmationIndices != null)
                {
                    foreach (var item in extraConfirmationIndices)
                    {
                        // Each index is cast to int as it is added, preserving JSON order.
                        _extraConfirmationIndices.Add((int)item.Number);
                    }
                }
            }

            // The challenge title gates all four challenge lists, so challenge text or icons
            // without a challengeTitle key are ignored.
            if (jsonObject.ContainsKey("challengeTitle"))
            {
                this.ChallengeTitle = jsonObject.GetString("challengeTitle");
                this.LoadStrings(jsonObject, "challengeText", _challengeText);
                this.LoadStrings(jsonObject, "flippedChallengeText", _flippedChallengeText);
                this.LoadStrings(jsonObject, "challengeIcons", _challengeIcons);
                this.LoadStrings(jsonObject, "flippedChallengeIcons", _flippedChallengeIcons);
            }
        }

        public string Advanced { get; private set; }

        public IEnumerable<string> AdvancedIcons { get { return _advancedIcons; } }

        public string BackgroundColor { get; private set; }

        public IEnumerable<string> Body { get { return _body; } }

        public IEnumerable<string> ChallengeText { get { return _challengeText; } }

        public IEnumerable<string> FlippedChallengeText { get { return _flippedChallengeText; } }

        public IEnumerable<string> ChallengeIcons { get { return _challengeIcons; } }

        public string ChallengeTitle { get; private set; }

        public IEnumerable<string> FlippedChallengeIcons { get { return _flippedChallengeIcons; } }

        /// <summary>
        /// The value read from count, truncated to an int.
        /// </summary>
        public int Count { get; private set; }

        public IEnumerable<int> ExtraConfirmationIndices { get { return _extraConfirmationIndices; } }

        public IEnumerable<FlavorQuote> FlavorQuotes { get { return _flavorQuotes; } }

        public string FlavorReference { get; private set; }

        public bool FlavorSprite { get; private set; }

        public string FlavorText { get; private set; }

        /// <summary>
        /// Null unless flippedHitpoints was given; it does not fall back to HitPoints.
        /// </summary>
        public int? FlippedHitPoints { get; private set; }

        /// <summary>
        /// True unless flippedShowHitpoints is explicitly false.
        /// </summary>
        public bool FlippedShowHitPoints { get; private set; }

        public string FlippedAdvanced { get; private set; }

        public IEnumerable<string> FlippedAdvancedIcons { get { return _flippedAdvancedIcons; } }

        public IEnumerable<string> FlippedBody { get { return _flippedBody; } }

        public IEnumerable<string> FlippedGameplay { get { return _flippedGameplay; } }

        public IEnumerable<string> FlippedIcons { get { return _flippedIcons; } }

        /// <summary>
        /// Either the explicit flippedKeywords list or a copy of the keywords made during
        /// construction.
        /// </summary>
        public IEnumerable<string> FlippedKeywords { get { return _flippedKeywords; } }

        public IEnumerable<string> FlippedPowers { get { return _flippedPowers; } }

        public string FoilBackgroundColor { get; private set; }

        public IEnumerable<string> Gameplay { get { return _gameplay; } }

        /// <summary>
        /// Counts the backing list through LINQ Count(); true once at least one regular
        /// incapacitated ability was loaded. Foil abilities are not considered.
        /// </summary>
        public bool HasIncapacitatedAbilities { get { return IncapacitatedAbilities != null && IncapacitatedAbilities.Count() > 0; } }

        /// <summary>
        /// True when at least one power string was loaded from powers.
        /// </summary>
        public bool HasPowers { get { return Powers != null && Powers.Count() > 0; } }

        /// <summary>
        /// Checks only the flippedPowers list; unflipped powers do not count toward it.
        /// </summary>
        public bool HasFlippedPowers { get { return FlippedPowers != null && FlippedPowers.Count() > 0; } }

        /// <summary>
        /// Null when the JSON had no hitpoints key.
        /// </summary>
        public int? HitPoints { get; private set; }

        public string HitPointsColor { get; private set; }

        public string HitPointsText { get; private set; }

        public IEnumerable<string> Icons { get { return _icons; } }

        public IEnumerable<int> MagicNumbers { get { return _magicNumbers; } }

        public string Identifier { get; private set; }

        /// <summary>
        /// Null unless the JSON has a sharedIdentifier key.
        /// </summary>
        public string SharedIdentifier { get; private set; }

        /// <summary>
        /// The card's incapacitated abilities.
        /// </summary>
        public IEnumerable<IncapacitatedAbilityDefinition> IncapacitatedAbilities { get { return _incapacitatedAbilities; } }

        /// <summary>
        /// The card's foil incapacitated abilities.
        /// </summary>
        public IEnumerable<IncapacitatedAbilityDefinition> FoilIncapacitatedAbilities { get { return _foilIncapacitatedAbilities; } }

        /// <summary>
        /// The card's activatable abilities.
        /// </summary>
        public List<ActivatableAbilityDefinition> ActivatableAbilities { get { return _activatableAbilities; } }

        /// <summary>
        /// False unless the JSON sets character to true.
        /// </summary>
        public bool IsCharacter { get; private set; }

        /// <summary>
        /// Defaults to true; see the constructor.
        /// </summary>
        public bool IsRealCard { get; private set; }

        public IEnumerable<string> Keywords { get { return _keywords; } }

        public IEnumerable<string> NemesisIdentifiers { get { return _nemesisIdentifiers; } }

        public IEnumerable<string> Powers { get { return _powers; } }

        public string PromoIdentifier { get; private set; }

        public string PromoTitle { get; private set; }

        /// <summary>
        /// An empty promo title counts as missing. A card with PromoTitle "" and Title "X"
        /// therefore returns "X", while PromoTitle "Y" returns "Y".
        /// </summary>
        public string PromoTitleOrTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(PromoTitle))
                {
                    return PromoTitle;
                }
                else
                {
                    return Title;
                }
            }
        }

        /// <summary>
        /// Same fallback as PromoTitleOrTitle: a null or empty PromoIdentifier yields Identifier.
        /// </summary>
        public string PromoIdentifierOrIdentifier
        {
            get
            {
                if (!string.IsNullOrEmpty(PromoIdentifier))
                {
                    return PromoIdentifier;
                }
                else
                {
                    return Identifier;
                }
            }
        }

        public IEnumerable<string> Setup { get { return _setup; } }

        public string Title { get; private set; }

        public bool ItalicizeTitle { get; private set; }

        public string FooterTitle { get; private set; }

        public IEnumerable<string> FooterBody { get { return _footerBody; } }

        /// <summary>
        /// Looks up the entry keyed "default". It returns null both when OpeningLines was never
        /// created and when it has no such key.
        /// </summary>
        public string DefaultOpeningLine
        {
            get
            {
                if (OpeningLines != null && OpeningLines.ContainsKey("default"))
                {
                    return OpeningLines["default"];
                }
                return null;
            }
        }

        /// <summary>
        /// Null when the JSON had no openingLines object; otherwise maps each key of that object to
        /// its string.
        /// </summary>
        public Dictionary<string, string> OpeningLines { get; private set; }

        public float? Complexity { get; private set; }

        public float? Difficulty { get; private set; }

        public IEnumerable<TokenPoolDefinition> TokenPools { get { return _tokenPools; } }

        /// <summary>
        /// The deck passed to the constructor, stored unchanged.
        /// </summary>
        public DeckDefinition ParentDeck { get; private set; }

        /// <summary>
        /// Null unless the kind key held one of the five recognised names.
        /// </summary>
        public DeckDefinition.DeckKind? OverrideKind { get; private set; }

        public DeckDefinition.DeckKind? OverrideFlippedKind { get; private set; }

        /// <summary>
        /// Shows identifier, title and count, for example "[CardDefinition: Identifier=a, Title=B,
        /// Count=2]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[CardDefinition: Identifier={0}, Title={1}, Count={2}]", this.Identifier, this.Title, this.Count);
        }

        /// <summary>
        /// A helper to read the value of a property from a JSON object that is
        /// either a string or null.
        /// </summary>
        /// <param name="jsonObject">The JSON object that will be read.</param>
        /// <param name="key">The key to read in the given JSON object.</param>
        /// <returns>The string value of the given key in the given JSON object, or null
        /// if the key is not found.</returns>
        string GetString(JSONObject jsonObject, string key)
        {
            // Checking the key first is what makes an absent key produce null instead of reaching
            // jsonObject.GetString.
            if (jsonObject.ContainsKey(key))
            {
                return jsonObject.GetString(key);
            }
            return null;
        }

        /// <summary>
        /// Returns null for an absent key; otherwise the number is cast to int, so 7.9 yields 7.
        /// </summary>
        int? GetInteger(JSONObject jsonObject, string key)
        {
            if (jsonObject.ContainsKey(key))
            {
                return (int)jsonObject.GetNumber(key);
            }
            return null;
        }

        /// <summary>
        /// Appends to the given list rather than replacing it. An array value adds each element's
        /// Str in order, for example ["a","b"] adds two entries. A non-array value is read as one
        /// string, and a missing key adds nothing.
        /// </summary>
        void LoadStrings(JSONObject jsonObject, string key, List<string> list)
        {
            if (jsonObject.ContainsKey(key))
            {
                var jsonArray = jsonObject.GetArray(key);
                if (jsonArray != null)
                {
                    foreach (var item in jsonArray)
                    {
                        list.Add(item.Str);
                    }
                }
                else
                {
                    // This branch lets JSON give a single string where a list is expected; "a"
                    // becomes a one-item list.
                    string jsonString = jsonObject.GetString(key);
                    if (jsonString != null)
                    {
                        list.Add(jsonString);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one definition per array element. A non-array value or a missing key adds
        /// nothing; unlike LoadStrings there is no single-string form.
        /// </summary>
        void LoadIncapacitatedAbilities(JSONObject jsonObject, string key, List<IncapacitatedAbilityDefinition> list)
        {
            if (jsonObject.ContainsKey(key))
            {
                var jsonArray = jsonObject.GetArray(key);
                if (jsonArray != null)
                {
                    foreach (var item in jsonArray)
                    {
                        // For a string element, both text and button text start as that string, so
                        // the button shows the full ability text.
                        string abilityText = item.Str;
                        string abilityButtonText = abilityText;
                        // An object element overrides both values from its text and buttonText
                        // keys. A missing buttonText gives a null ButtonText rather than copying
                        // the text.
                        if (item.Obj != null)
                        {
                            abilityText = this.GetString(item.Obj, "text");
                            abilityButtonText = this.GetString(item.Obj, "buttonText");
                        }

                        IncapacitatedAbilityDefinition incapacitatedAbilityDefinition;
                        incapacitatedAbilityDefinition.Text = abilityText;
                        incapacitatedAbilityDefinition.ButtonText = abilityButtonText;

                        list.Add(incapacitatedAbilityDefinition);
                    }
                }
            }
        }
    }
}
