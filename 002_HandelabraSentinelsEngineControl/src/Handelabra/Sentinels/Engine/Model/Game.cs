/*
 * Holds the state of one game session: the ordered turn takers built from deck identifiers, the
 * hero count H, the round and turn counters, the random generator, a journal and the cards in
 * play, ordered by a running play index. A controller calls StartGame and then SetActiveTurnPhase
 * at each phase change. SetActiveTurnPhase journals non-ephemeral phases and advances TurnIndex
 * and Round, while FindNextTurnTaker walks the turn order cyclically. HeroTurnTaker adds a hand to
 * TurnTaker, draws four cards when built, and rebuilds the phases between its start and end phases
 * according to incapacitation.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using Handelabra.Sentinels.Engine.Controller;
    using System;
    using System.Reflection;

    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Game
    {
        #region Public Static Fields

        [Obfuscation(Exclude = true)]
        public static int CurrentModelVersion = 2;

        #endregion Public Static Fields

        #region Public Constructors

        /// <summary>
        /// Turn order follows the order of turnTakerIdentifiers. Each identifier becomes one
        /// TurnTaker with its own promo, advanced and challenge settings.
        /// </summary>
        public Game(IEnumerable<string> turnTakerIdentifiers, bool isAdvanced = false, IDictionary<string, string> promoIdentifiers = null, int? randomSeed = null, bool isMultiplayer = false, Random randomizer = null, HashSet<string> foilCardIdentifiers = null, IEnumerable<string> advancedIdentifiers = null, bool isChallenge = false, IEnumerable<string> challengeIdentifiers = null)
        {
            this.SavedModelVersion = CurrentModelVersion;
            // When a randomizer is supplied, RandomSeed and InitialRNG stay null, and
            // ToSummaryString then prints the seed as "None".
            if (randomizer != null)
            {
                this._rng = randomizer;
            }
            else
            {
                if (!randomSeed.HasValue)
                {
                    // With no seed given, one is derived from the current clock, narrowed to int,
                    // so runs differ unless a seed is passed.
                    randomSeed = (int)DateTime.Now.ToFileTimeUtc();
                }

                this.RandomSeed = randomSeed;
                this._rng = new Random(randomSeed.Value);
                // A second generator with the same seed replays the sequence _rng started from,
                // however many values _rng has already produced.
                this.InitialRNG = new Random(randomSeed.Value);
            }

            // H starts at zero and CreateTurnTaker adds one per hero, so after the loop H equals
            // the number of hero turn takers.
            this.H = 0;
            this.Round = 0;
            // TurnIndex stays null until StartGame sets it to 0 or the first change between turn
            // takers in SetActiveTurnPhase sets it to 1.
            this.TurnIndex = null;

            this.Journal = new Journal(this);

            this.IsAdvanced = isAdvanced;
            this.IsChallenge = isChallenge;

            this.IsMultiplayer = isMultiplayer;

            // Create a TurnTaker for each identifier
            foreach (string turnTakerId in turnTakerIdentifiers)
            {
                string promoIdentifier = null;
                if (promoIdentifiers != null && promoIdentifiers.ContainsKey(turnTakerId))
                {
                    promoIdentifier = promoIdentifiers[turnTakerId];
                }

                // A non-empty advancedIdentifiers list overrides isAdvanced per turn taker. For
                // example, with isAdvanced true and the list {"A"}, only "A" is advanced.
                bool advanced = isAdvanced;
                if (advancedIdentifiers != null && advancedIdentifiers.Count() > 0)
                {
                    advanced = advancedIdentifiers.Contains(turnTakerId);
                }

                // Challenge uses the same override rule as advanced: a non-empty list decides
                // membership alone.
                bool challenge = isChallenge;
                if (challengeIdentifiers != null && challengeIdentifiers.Count() > 0)
                {
                    challenge = challengeIdentifiers.Contains(turnTakerId);
                }

                // Gathers promo identifiers from the whole promoIdentifiers dictionary that belong
                // to this deck's promo cards, not only this turn taker's own promo.
                List<string> characterPromoIdentifiers = new List<string>();
                if (promoIdentifiers != null)
                {
                    DeckDefinition dd = DeckDefinitionCache.GetDeckDefinition(turnTakerId);

                    // If a promo card has a SharedIdentifier, other cards with the same shared identifier get created as well
                    // All shared promo cards need to be added to the list here or their controllers will think it's a class mismatch
                    CardDefinition sharedPromoCard = dd.PromoCardDefinitions
                            .Where(c => c.PromoIdentifier == promoIdentifier && c.SharedIdentifier != null)
                            .FirstOrDefault();

                    // An entry counts for this deck when one of its promo card definitions has the
                    // entry's key as Identifier and the entry's value as PromoIdentifier.
                    foreach (var kvp in promoIdentifiers)
                    {
                        if (dd.PromoCardDefinitions.Any(c => c.Identifier == kvp.Key && c.PromoIdentifier == kvp.Value))
                        {
                            characterPromoIdentifiers.Add(kvp.Value);
                        }

                        var sharedPromos = dd.PromoCardDefinitions.Where(c => c.SharedIdentifier == sharedPromoCard.SharedIdentifier && c != sharedPromoCard);

                        if (sharedPromoCard != null && sharedPromos.Count() > 0)
                        {
                            // Other promo cards sharing the chosen promo's SharedIdentifier are
                            // listed too, so they are created alongside it.
                            characterPromoIdentifiers.AddRange(sharedPromos.Select(c => c.PromoIdentifier));
                        }
                    }
                }

                TurnTaker tt = this.CreateTurnTaker(turnTakerId, promoIdentifier, characterPromoIdentifiers, foilCardIdentifiers, advanced, challenge);
                // CreateTurnTaker does not add to the list itself, so the add here sets the turn
                // order.
                this._turnTakers.Add(tt);
            }

            // Only in challenge mode, when the first identifier and its promo match these fixed
            // strings, is H doubled after all turn takers exist. For example, three heroes give H
            // = 6.
            if (isChallenge && turnTakerIdentifiers.First() == "Omnitron" && promoIdentifiers != null && promoIdentifiers.ContainsKey("Omnitron") && promoIdentifiers["Omnitron"] == "CosmicOmnitronCharacter")
            {
                this.H *= 2;
            }

            // StatusEffects starts empty; RemoveAllStatusEffects later swaps in a new list.
            this.StatusEffects = new List<StatusEffect>();
        }

        #endregion Public Constructors

        #region Public Properties

        [Obfuscation(Exclude = true)]
        public bool HasGameStarted { get; private set; }

        [Obfuscation(Exclude = true)]
        public TurnPhase ActiveTurnPhase { get; private set; }

        /// <summary>
        /// Null before the first SetActiveTurnPhase call.
        /// </summary>
        public TurnTaker ActiveTurnTaker
        {
            get
            {
                if (this.ActiveTurnPhase == null)
                {
                    return null;
                }

                return this.ActiveTurnPhase.TurnTaker;
            }
        }

        [Obfuscation(Exclude = true)]
        public int H { get; private set; }

        [Obfuscation(Exclude = true)]
        public bool IsAdvanced { get; private set; }

        [Obfuscation(Exclude = true)]
        public bool IsChallenge { get; private set; }

        /// <summary>
        /// True only when there are at least two villain turn takers and every one is
        /// IsVillainTeam; a single team villain gives false.
        /// </summary>
        public bool IsVillainTeamMode
        {
            get
            {
                var villainTurnTakers = this.TurnTakers.Where(tt => tt.IsVillain);
                if (villainTurnTakers.Count() > 1)
                {
                    return villainTurnTakers.All(tt => tt.IsVillainTeam);
                }
                return false;
            }
        }

        [Obfuscation(Exclude = true)]
        public Journal Journal { get; private set; }

        [Obfuscation(Exclude = true)]
        public TurnPhase OverrideNextTurnPhase { get; set; }

        /// <summary>
        /// PlayIndex values come from AssignPlayCardIndex, so this is the order in which cards
        /// entered play. The sort runs each time the result is enumerated.
        /// </summary>
        public IEnumerable<Card> OrderedCardsInPlay
        {
            get
            {
                return this._cardsInPlay.OrderBy(c => c.PlayIndex);
            }
        }

        [Obfuscation(Exclude = true)]
        public string PeriodicalObjectID { get; set; }

        /// <summary>
        /// If _rng is null, a fresh unseeded generator is made, so its draws cannot be reproduced
        /// from RandomSeed.
        /// </summary>
        public Random RNG
        {
            get
            {
                if (this._rng == null)
                {
                    this._rng = new Random();
                }

                return this._rng;
            }
        }

        [Obfuscation(Exclude = true)]
        public int? RandomSeed { get; private set; }

        [Obfuscation(Exclude = true)]
        public Random InitialRNG { get; private set; }

        [Obfuscation(Exclude = true)]
        public int Round { get; private set; }

        /// <summary>
        /// Returns the index in terms of who is taking each phase/card change
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? TurnIndex { get; private set; }

        [Obfuscation(Exclude = true)]
        public int SavedModelVersion { get; private set; }

        [Obfuscation(Exclude = true)]
        public List<StatusEffect> StatusEffects { get; private set; }

        /// <summary>
        /// Exposes the backing list itself, typed as IEnumerable, in turn order.
        /// </summary>
        public IEnumerable<TurnTaker> TurnTakers
        {
            get
            {
                return this._turnTakers;
            }
        }

        [Obfuscation(Exclude = true)]
        public int TurnPhaseIndex { get; private set; }

        public IEnumerable<TurnTaker> VillainTurnTakers
        {
            get
            {
                return this.TurnTakers.Where(
                    tt => tt.IsVillain);
            }
        }

        public IEnumerable<HeroTurnTaker> HeroTurnTakers
        {
            get
            {
                return this.TurnTakers.Where(
                    tt => tt.IsHero).Select(
                    tt => tt.ToHero());
            }
        }

        public IEnumerable<TurnTaker> EnvironmentTurnTakers
        {
            get
            {
                return this.TurnTakers.Where(
                    tt => tt.IsEnvironment);
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsMultiplayer { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A TurnIndex already set by an earlier phase change is kept; only a null one becomes 0.
        /// </summary>
        public void StartGame()
        {
            this.HasGameStarted = true;
            if (this.TurnIndex == null)
            {
                this.TurnIndex = 0;
            }
        }

        /// <summary>
        /// Pre-increment, so the first identifier handed out is 1, and each later one is one
        /// higher.
        /// </summary>
        public int GetNextDecisionIdentifier()
        {
            this._decisionIdentifierIndex++;
            return this._decisionIdentifierIndex;
        }

        /// <summary>
        /// A card is added to _cardsInPlay at most once but gets a new, higher PlayIndex on each
        /// call, so calling again moves it to the end of OrderedCardsInPlay.
        /// </summary>
        public void AssignPlayCardIndex(Card card)
        {
            if (!this._cardsInPlay.Contains(card))
            {
                this._cardsInPlay.Add(card);
            }

            // Post-increment: the first card assigned gets 0. The counter is never lowered, not
            // even by RemovePlayCardIndex.
            card.PlayIndex = this._playCardIndex++;
        }

        /// <summary>
        /// Wraps around the turn order. For example, with four turn takers and the active one at
        /// index 3, (3+1) % 4 gives index 0. With no active phase, First throws on an empty list.
        /// </summary>
        public TurnTaker FindNextTurnTaker()
        {
            TurnTaker tt = null;
            if (this.ActiveTurnPhase == null)
            {
                tt = this.TurnTakers.First();
            }
            else
            {
                int index = this._turnTakers.IndexOf(this.ActiveTurnPhase.TurnTaker);

                // An active turn taker missing from the list gives IndexOf -1, so ++index is 0 and
                // the first turn taker is returned.
                tt = this._turnTakers[++index % this._turnTakers.Count];
            }

            return tt;
        }

        /// <summary>
        /// Results come in turn order, and within each turn taker in that turn taker's phase order.
        /// </summary>
        public IEnumerable<TurnPhase> FindTurnPhases(Func<TurnPhase, bool> criteria)
        {
            List<TurnPhase> availableTurnPhases = new List<TurnPhase>();
            foreach (TurnTaker tt in this.TurnTakers)
            {
                availableTurnPhases.AddRange(tt.TurnPhases.Where(criteria));
            }

            return availableTurnPhases;
        }

        /// <summary>
        /// Matches on the deck definition's identifier; returns null when nothing matches.
        /// </summary>
        public TurnTaker FindTurnTaker(string identifier)
        {
            return this.TurnTakers.Where(t => t.DeckDefinition.Identifier.Equals(identifier)).FirstOrDefault();
        }

        public bool HasTurnTaker(TurnTaker taker)
        {
            return this._turnTakers.Contains(taker);
        }

        /// <summary>
        /// Turn takers in the game are searched first. Known deck identifiers outside the game fall
        /// back to the definition cache, and anything else yields null.
        /// </summary>
        public string NameForTurnTakerIdentifier(string identifier)
        {
            string name = null;
            TurnTaker turnTaker = this.TurnTakers.FirstOrDefault(t => t.Identifier == identifier);
            if (turnTaker != null)
            {
                name = turnTaker.Name;
            }
            else if (DeckDefinition.AvailableEnvironments.Contains(identifier) || DeckDefinition.AvailableHeroes.Contains(identifier) || DeckDefinition.AvailableVillains.Contains(identifier))
            {
                // The DeckDefinitionCache throws an exception if given an invalid identifier
                name = DeckDefinitionCache.GetDeckDefinition(identifier).Name;
            }

            return name;
        }

        /// <summary>
        /// Clears membership and the index; _playCardIndex is not reduced, so later cards keep
        /// getting higher indices.
        /// </summary>
        public void RemovePlayCardIndex(Card card)
        {
            this._cardsInPlay.Remove(card);
            card.PlayIndex = null;
        }

        /// <summary>
        /// Order matters: the journal is written and TurnIndex and the round checks are computed
        /// while ActiveTurnPhase still holds the old phase, and only then is it replaced.
        /// </summary>
        public void SetActiveTurnPhase(TurnPhase turnPhase, bool forceIncrementTurnIndex = false)
        {
            // Add the phase to the journal
            if (!turnPhase.IsEphemeral)
            {
                // Ephemeral phases are neither counted in TurnPhaseIndex nor journaled.
                ++this.TurnPhaseIndex;
                this.Journal.RecordPhaseChange(this.ActiveTurnPhase, turnPhase, this.TurnPhaseIndex);
            }

            if (this.ActiveTurnPhase != null)
            {
                // TurnIndex advances when control passes between different turn takers and neither
                // phase is ephemeral, or whenever forceIncrementTurnIndex is set.
                if ((!turnPhase.IsEphemeral && !this.ActiveTurnPhase.IsEphemeral && turnPhase.TurnTaker != this.ActiveTurnPhase.TurnTaker) || forceIncrementTurnIndex)
                {
                    if (this.TurnIndex != null)
                    {
                        this.TurnIndex = this.TurnIndex + 1;
                    }
                    else
                    {
                        this.TurnIndex = 1;
                    }
                }
            }

            bool newRound = false;
            // A forced jump can start a new round. For example, with order A, B, C and C active,
            // forcing a phase of A gives newIndex 0 < oldIndex 2, so newRound is true.
            if (forceIncrementTurnIndex && this.ActiveTurnPhase != null && turnPhase != null)
            {
                int? oldIndex = this.TurnTakers.IndexOf(this.ActiveTurnPhase.TurnTaker);
                int? newIndex = this.TurnTakers.IndexOf(turnPhase.TurnTaker);
                if (
                    (newIndex < oldIndex && newIndex != null && oldIndex != null) // we've moved backwards in time
                    || (newIndex == oldIndex && turnPhase.Phase <= this.ActiveTurnPhase.Phase) // same turn-taker but we've invalidated part of our current phase
                )
                {
                    newRound = true;
                }
            }

            this.ActiveTurnPhase = turnPhase;

            // increment the round if necessary.
            if ((!turnPhase.IsEphemeral && turnPhase.Phase == Phase.Start && turnPhase.TurnTaker.Equals(this._turnTakers.First())) || newRound)
            {
                ++this.Round;
            }
        }

        public void SetRound(int round)
        {
            // Sets Round directly; TurnIndex and TurnPhaseIndex are left as they are.
            this.Round = round;
        }

        /// <summary>
        /// Searches turn takers in turn order and returns the first match's title, or null when no
        /// card has that identifier.
        /// </summary>
        public string TitleForCardIdentifier(string identifier, bool allowPromoTitle = false)
        {
            foreach (TurnTaker tt in this.TurnTakers)
            {
                Card card =
                    tt.GetAllCards(
                        true)
                        .FirstOrDefault(
                            c => c.Identifier == identifier);
                if (card != null)
                {
                    // With allowPromoTitle set, the card's own Title is returned; otherwise the
                    // title of its definition.
                    return allowPromoTitle ? card.Title : card.Definition.Title;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on every call, concatenating each turn taker's cards in turn order.
        /// </summary>
        public IEnumerable<Card> GetAllCards(bool realCardsOnly = true)
        {
            List<Card> cards = new List<Card>();
            foreach (TurnTaker tt in this.TurnTakers)
            {
                cards.AddRange(
                    tt.GetAllCards(realCardsOnly));
            }

            return cards;
        }

        public bool AreNemeses(Card cardA, Card cardB)
        {
            // Needs two distinct non-null cards sharing at least one nemesis identifier and not
            // sharing the same non-null SharedIdentifier. For example, {"X"} and {"X","Y"} with
            // both SharedIdentifier null give true; with both "S" they give false.
            return cardA != null && cardB != null && cardA != cardB && cardA.NemesisIdentifiers.Any(icon => cardB.NemesisIdentifiers.Contains(icon)) && (cardA.SharedIdentifier == null || cardA.SharedIdentifier != cardB.SharedIdentifier);
        }

        #endregion Public Methods

        public override string ToString()
        {
            string journalString = this.Journal == null ? "null" : this.Journal.Entries.Count() + " entries";
            return string.Format("[Game: ActiveTurnPhase={0}, \nTurnTakers=\n\t{1}, \nStatusEffects=\n\t{2}, \nJournal={3}, \nRandomSeed={4}]", new object[] { this.ActiveTurnPhase, this.TurnTakers.ToRecursiveString(",\n\t"), this.StatusEffects.ToRecursiveString(",\n\t"), journalString, this.RandomSeed });
        }

        public string ToStateString()
        {
            // IsChallenge is the twelfth array element, so it is referenced as {11} even though it
            // appears early in the text.
            return string.Format("[Game: ActiveTurnPhase={0}, H={1}, IsAdvanced={2}, IsChallenge={11}, RNG={3}, Round={4}, SavedModelVersion={5}, _playCardIndex={6}, _decisionIdentifierIndex={7} \nTurnTakers=\n\t{8}, \nStatusEffects=\n\t{9}, \nJournal=\n\t{10} ]", new object[] { this.ActiveTurnPhase, this.H, this.IsAdvanced, this.RNG, this.Round, this.SavedModelVersion, this._playCardIndex, this._decisionIdentifierIndex, this.TurnTakers.ToRecursiveString(",\n\t"), this.StatusEffects.ToRecursiveString(",\n\t"), this.Journal.Entries.ToRecursiveString(",\n\t"), this.IsChallenge});
        }

        public string ToSummaryString()
        {
            // The promo list includes only turn takers whose character card is a promo card.
            string randomSeed = this.RandomSeed.HasValue ? this.RandomSeed.Value.ToString() : "None";
            return string.Format("[Game: TurnTakers=[ {0} ], Promos:= [ {1} ], IsAdvanced={2}, IsChallenge={4}, RandomSeed={3}]", new object[] { this.TurnTakers.Select(tt => "\"" + tt.Identifier + "\"").ToCommaList(false, false), this.TurnTakers.Where(tt => tt.CharacterCard != null && tt.CharacterCard.IsPromoCard).Select(tt => "{ \"" + tt.Identifier + "\", \"" + tt.CharacterCard.PromoIdentifierOrIdentifier + "\" }").ToCommaList(false, false), this.IsAdvanced, randomSeed, this.IsChallenge });
        }

        /// <summary>
        /// Replace a Turn Taker with a new one at the same position in the turn order.
        /// </summary>
        public TurnTaker ReplaceTurnTaker(TurnTaker oldTurnTaker, string turnTakerIdentifier, string promoIdentifier)
        {
            // The index is read before removal so the replacement takes the same slot.
            // oldTurnTaker must be in the list, because an index of -1 makes Insert throw.
            int index = this._turnTakers.IndexOf(oldTurnTaker);
            this.RemoveTurnTakerFromGame(oldTurnTaker);

            // The replacement gets no character promos or foils but keeps the old advanced and
            // challenge flags. Removal and creation adjust H, so a hero swapped for a hero leaves
            // H unchanged.
            TurnTaker tt = this.CreateTurnTaker(turnTakerIdentifier, promoIdentifier, new List<string>(), new HashSet<string>(), oldTurnTaker.IsAdvanced, oldTurnTaker.IsChallenge);
            this._turnTakers.Insert(index, tt);
            return tt;
        }

        #region Private Methods

        TurnTaker CreateTurnTaker(string turnTakerIdentifier, string promoIdentifier, List<string> characterPromoIdentifiers, HashSet<string> foilCardIdentifiers, bool isAdvanced, bool isChallenge)
        {
            TurnTaker tt = TurnTakerFactory.CreateInstance(this, turnTakerIdentifier, promoIdentifier, foilCardIdentifiers, isAdvanced, characterPromoIdentifiers, isChallenge);

            // The only place H grows besides the doubling in the constructor.
            if (tt.IsHero)
            {
                this.H++;
            }

            // Marked as in the game before any caller has inserted it into _turnTakers.
            tt.IsInGame = true;
            return tt;
        }

        void RemoveTurnTakerFromGame(TurnTaker turnTaker)
        {
            if (this._turnTakers.Contains(turnTaker))
            {
                this._turnTakers.Remove(turnTaker);
            }

            turnTaker.IsInGame = false;
            // Removed turn takers are kept here rather than discarded.
            this._turnTakersRemovedFromGame.Add(turnTaker);

            if (turnTaker.IsHero)
            {
                this.H--;
            }
        }

        #endregion Private Methods

        public void RemoveAllStatusEffects()
        {
            // A new list is assigned rather than the old one cleared, so any reference held to the
            // old list keeps its effects.
            this.StatusEffects = new List<StatusEffect>();
        }

        #region Private Fields

        [Obfuscation(Exclude = true)]
        int _playCardIndex;

        [Obfuscation(Exclude = true)]
        int _decisionIdentifierIndex;

        [Obfuscation(Exclude = true)]
        private Random _rng;

        [Obfuscation(Exclude = true)]
        private List<Card> _cardsInPlay = new List<Card>();

        [Obfuscation(Exclude = true)]
        private List<TurnTaker> _turnTakers = new List<TurnTaker>();

        [Obfuscation(Exclude = true)]
        private List<TurnTaker> _turnTakersRemovedFromGame = new List<TurnTaker>();

        #endregion Private Fields
    }

    // This class adds convenience methods if the TurnTakers is a HeroTurnTaker, eliminating the need for
    // casting in subclasses.

    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class HeroTurnTaker : TurnTaker
    {
        #region Public Constructors

        /// <summary>
        /// The base constructor runs first; the hand is then created and registered before the
        /// opening draw, which moves cards into it.
        /// </summary>
        public HeroTurnTaker(Game game, DeckDefinition deckDefinition, string promoIdentifier, HashSet<string> foilCardIdentifiers, bool advanced, IEnumerable<string> characterPromoIdentifiers, bool challenge)
            : base(
                game,
                deckDefinition,
                promoIdentifier,
                foilCardIdentifiers,
                advanced,
                characterPromoIdentifiers,
                challenge)
        {
            // Need a hand to hold cards
            this.Hand = new Location(this, LocationName.Hand);
            // Adding the hand to _locations makes it one of this turn taker's locations alongside
            // the base ones.
            this._locations.Add(this.Hand);

            // Draw starting hand
            for (int drawIndex = 0; drawIndex < 4; drawIndex++)
            {
                // Draws four cards one at a time from the top of the deck as the starting hand.
                this.DrawCard(null);
            }
        }

        #endregion Public Constructors

        #region Public Properties

        [Obfuscation(Exclude = true)]
        public Location Hand { get; private set; }

        public bool HasCardsInHand
        {
            get
            {
                return this.Hand.Cards.Count() > 0;
            }
        }

        public bool HasDestroyableCards
        {
            get
            {
                // True when any of this turn taker's real cards is in play and is not a character
                // card.
                return this.GetAllCards(true).Any(c => c.IsInPlay && !c.IsCharacter);
            }
        }

        public int NumberOfCardsInHand
        {
            get
            {
                return this.Hand.Cards.Count();
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void DiscardCard(Card card)
        {
            this.MoveCard(card, this.Trash);
        }

        public Card DrawCard(Card cardSource)
        {
            // Always takes the top card of the deck; cardSource is not used.
            Card card = this.Deck.TopCard;
            this.MoveCard(card, this.Hand);

            return card;
        }

        public void PutInHand(Card card)
        {
            this.MoveCard(card, this.Hand);
        }

        public void PutInHand(params string[] cardIdentifiers)
        {
            this.PutCards(cardIdentifiers, this.Hand, false);
        }

        /// <summary>
        /// Move the cards from your hand back to your deck; then put the
        /// cards with the list of identifiers back in your hand
        /// </summary>
        public void ReplaceHand(params string[] cardIdentifiers)
        {
            // The whole hand goes back to the deck first, so the named cards can be picked from
            // the deck.
            this.MoveAllCards(this.Hand, this.Deck);
            // A snapshot of the deck's matching cards, from which each chosen copy is removed. For
            // example, ("A","A") with two copies of A moves both; with one copy the second lookup
            // logs a warning.
            List<Card> cardsInDeck = new List<Card>(this.Deck.Cards.Where(c => cardIdentifiers.Contains(c.Identifier)).ToList());

            foreach (string identifier in cardIdentifiers)
            {
                Card card = cardsInDeck.FirstOrDefault(c => c.Identifier == identifier);
                if (card != null)
                {
                    this.MoveCard(card, this.Hand);
                    cardsInDeck.Remove(card);
                }
                else
                {
                    Log.Warning("StackHand called identifier that could not be found: " + identifier);
                }
            }
        }

        /// <summary>
        /// Takes an incapacitated argument -- build a most basic set of turn phases
        /// Yes, we duplicate a lot of work, but this way define each phase once and
        /// then have a list of phases for any given turnTaker
        /// </summary>
        public override void UpdateTurnPhases(bool incapacitated)
        {
            // Keeps only the start and end phases, then inserts the middle phases from index 1, so
            // they sit between a start phase at index 0 and the end phase.
            this._turnPhases.RemoveAll(t => !t.IsStart && !t.IsEnd);
            if (incapacitated)
            {
                TurnPhase incapPhase = new TurnPhase(this, Phase.UseIncapacitatedAbility);
                this._turnPhases.Insert(1, incapPhase);
            }
            else
            {
                // The resulting order is Start, PlayCard, UsePower, DrawCard, End; when
                // incapacitated it is Start, UseIncapacitatedAbility, End.
                TurnPhase playPhase = new TurnPhase(this, Phase.PlayCard);
                TurnPhase usePower = new TurnPhase(this, Phase.UsePower);
                TurnPhase drawPhase = new TurnPhase(this, Phase.DrawCard);

                this._turnPhases.Insert(1, playPhase);
                this._turnPhases.Insert(2, usePower);
                this._turnPhases.Insert(3, drawPhase);
            }
        }

        #endregion Public Methods
    }
}
