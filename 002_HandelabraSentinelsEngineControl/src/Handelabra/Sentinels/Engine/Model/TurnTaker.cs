/*
 * Models one deck owner in a game. The constructor builds its cards from a deck definition with
 * promo substitutions and lays out its locations. It then puts initial cards into play, sets aside
 * off-to-the-side cards, builds turn phases and shuffles. Every card movement goes through
 * MoveCard, which keeps the game's play indexes in step with whether a card enters, leaves or
 * stays in play. Identifier lookups search only the _locations list, while card-wide queries use
 * OwnedCards, so the two views can differ. After deserialization, the deck definition and each
 * owned card's definition are rebuilt from identifiers, and the journal supplies an override for
 * cards from other decks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class TurnTaker : IDeserializationCallback
    {
        /// <summary>
        /// The steps run in a fixed order: cards load into the unshuffled Deck, initial and
        /// off-to-the-side cards leave it, and only then are decks shuffled, so those cards are
        /// never shuffled in first.
        /// </summary>
        public TurnTaker(Game game, DeckDefinition deckDefinition, string promoIdentifier, HashSet<string> foilCardIdentifiers, bool advanced, IEnumerable<string> characterPromoIdentifiers, bool challenge)
        {
            Game = game;
            Identifier = deckDefinition.Identifier;
            _deckDefinition = deckDefinition;
            OwnedCards = new List<Card>();
            PromoIdentifier = promoIdentifier;
            _isAdvanced = advanced;
            _isChallenge = challenge;
            // When no character promos are given the list stays null, which
            // GetCardDefinitionsConsideringPromoIdentifier accepts.
            if (characterPromoIdentifiers != null)
            {
                CharacterPromoIdentifiers = characterPromoIdentifiers.ToList();
            }
            Deck = new Location(this, LocationName.Deck);
            PlayArea = new Location(this, LocationName.PlayArea);
            Trash = new Location(this, LocationName.Trash);
            Revealed = new Location(this, LocationName.Revealed);
            OutOfGame = new Location(this, LocationName.OutOfGame);
            SubDecks = new List<Location>();
            SubPlayAreas = new List<Location>();
            // OffToTheSide and InPlayShuffle are never added to _locations, so
            // GetCardByIdentifier, GetCardsByIdentifier and GetLocationContainingCard do not
            // search them.
            OffToTheSide = new Location(this, LocationName.OffToTheSide);
            InPlayShuffle = new Location(this, LocationName.InPlayShuffle);    
            _locations.Add(Deck);
            _locations.Add(PlayArea);
            _locations.Add(Trash);
            _locations.Add(Revealed);
            _locations.Add(OutOfGame);

            // With a null game the turn taker keeps empty locations, no owned cards, no turn
            // phases and no character card.
            if (game != null)
            {
                IEnumerable<CardDefinition> cardDefinitions = GetCardDefinitionsConsideringPromoIdentifier(DeckDefinition, promoIdentifier, CharacterPromoIdentifiers);
                LoadCardsFromCardDefinitions(cardDefinitions, Deck, foilCardIdentifiers);

                if (DeckDefinition.SubDecks != null)
                {
                    foreach (DeckDefinition subDeckDefinition in DeckDefinition.SubDecks)
                    {
                        // Sub-decks get only the character promo identifiers here, not the
                        // deck-level PromoIdentifier.
                        cardDefinitions = GetCardDefinitionsConsideringPromoIdentifier(subDeckDefinition, null, CharacterPromoIdentifiers);
                        // Each sub-deck definition yields a sub-deck and a sub-play area sharing
                        // its name and identifier, which FindSubDeck and FindSubPlayArea look up.
                        Location subDeckLocation = new Location(this, LocationName.SubDeck, subDeckDefinition.Name, subDeckDefinition.Identifier);
                        SubDecks.Add(subDeckLocation);

                        Location subPlayArea = new Location(this, LocationName.SubPlayArea, subDeckDefinition.Name, subDeckDefinition.Identifier);
                        SubPlayAreas.Add(subPlayArea);

                        LoadCardsFromCardDefinitions(cardDefinitions, subDeckLocation, foilCardIdentifiers);
                    }
                }
                // Sub-deck locations join _locations after the main five, so identifier searches
                // reach them last.
                _locations.AddRange(SubDecks);
                _locations.AddRange(SubPlayAreas);
                // This relies on Game.Journal and sets CharacterCard to the first initial card,
                // which the character identifiers below read.
                PutInitialCardsIntoPlay();

                foreach (string offToTheSideIdentifier in DeckDefinition.InitialOffToTheSideCardIdentifiers)
                {
                    // ToList copies the matches first, because MoveCard removes each card from
                    // Deck.Cards while the loop runs; every copy with that identifier is moved.
                    Deck.Cards.Where(c => c.Identifier == offToTheSideIdentifier).ToList().ForEach(c =>
                        {
                            MoveCard(c, OffToTheSide);
                        });
                }
                IEnumerable<TurnPhase> turnPhases = TurnPhaseFactory.CreateInstances(game, this);
                _turnPhases.AddRange(turnPhases);

                Deck.ShuffleCards();
                SubDecks.ForEach(subdeck => subdeck.ShuffleCards());

                // Records the starting character identities after initial play, before anything in
                // the game can change CharacterCard.
                if (CharacterCard != null)
                {
                    InitialCharacterCardIdentifier = CharacterCard.PromoIdentifierOrIdentifier;
                    if (HasMultipleCharacterCards)
                    {
                        InitialCharacterCardIdentifiers = CharacterCards.Select(c => c.PromoIdentifierOrIdentifier).ToList();
                    }
                }
            }
        }

        #region Member Variables

        [Obfuscation(Exclude = true)]
        private bool? _isAdvanced;
        [Obfuscation(Exclude = true)]
        private bool? _isChallenge;
        /// <summary>
        /// Not serialized; OnDeserialization rebuilds it from Identifier, and IsHero, Name and the
        /// other definition-backed members need that rebuild first.
        /// </summary>
        [NonSerialized]
        private DeckDefinition _deckDefinition;
        /// <summary>
        /// Search order for identifier lookups: Deck, PlayArea, Trash, Revealed, OutOfGame, then
        /// sub-decks and sub-play areas.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected List<Location> _locations = new List<Location>();
        /// <summary>
        /// List order is turn order; UpdateTurnPhases assumes the start phase sits at index 0.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected List<TurnPhase> _turnPhases = new List<TurnPhase>();

        #endregion

        [Obfuscation(Exclude = true)]
        public Card CharacterCard { get; private set; }
        [Obfuscation(Exclude = true)]
        public Location Deck { get; private set; }
        [Obfuscation(Exclude = true)]
        public List<Location> SubDecks { get; private set; }
        [Obfuscation(Exclude = true)]
        public List<Location> SubPlayAreas { get; private set; }
        [Obfuscation(Exclude = true)]
        public Game Game { get; private set; }
        [Obfuscation(Exclude = true)]
        public string Identifier { get; private set; }
        public DeckDefinition DeckDefinition => _deckDefinition;
        [Obfuscation(Exclude = true)]
        public Location OutOfGame { get; private set; }
        [Obfuscation(Exclude = true)]
        public Location PlayArea { get; private set; }
        public Location OffToTheSide { get; private set; }
        [Obfuscation(Exclude = true)]
        public Location InPlayShuffle { get; private set; }
        [Obfuscation(Exclude = true)]
        public string PromoIdentifier { get; set; }
        [Obfuscation(Exclude = true)]
        public List<string> CharacterPromoIdentifiers { get; set; }
        [Obfuscation(Exclude = true)]
        public string InitialCharacterCardIdentifier { get; private set; }
        [Obfuscation(Exclude = true)]
        public List<string> InitialCharacterCardIdentifiers { get; private set; }
        /// <summary>
        /// Real character cards not set off to the side, wherever they are.
        /// </summary>
        public IEnumerable<Card> CharacterCards => GetAllCards(true).Where(c => c.IsCharacter && !c.IsOffToTheSide);
        [Obfuscation(Exclude = true)]
        public Location Revealed { get; private set; }
        [Obfuscation(Exclude = true)]
        public Location Trash { get; private set; }
        /// <summary>
        /// Every card this turn taker owns in any location, including non-real cards; AddOwnedCard
        /// and RemoveOwnedCard keep it current.
        /// </summary>
        [Obfuscation(Exclude = true)]
        protected List<Card> OwnedCards { get; set; }
        [Obfuscation(Exclude = true)]
        public bool? IsInGame { get; set; }

        /// <summary>
        /// Uses the stored flag when it has a value; otherwise falls back to the game, or false
        /// with no game.
        /// </summary>
        public bool IsAdvanced
        {
            get
            {
                if (_isAdvanced != null)
                {
                    return _isAdvanced.Value;
                }
                return Game != null && Game.IsAdvanced;
            }
        }

        public bool IsChallenge
        {
            get
            {
                if (_isChallenge != null)
                {
                    return _isChallenge.Value;
                }
                return Game != null && Game.IsChallenge;
            }
        }

        public bool IsActiveTurnTaker => Game.ActiveTurnTaker == this;
        public bool IsEnvironment => DeckDefinition.IsEnvironment;
        public bool IsHero => DeckDefinition.IsHero;
        public bool IsVillain => DeckDefinition.IsVillain;
        public bool IsVillainTeam => DeckDefinition.IsVillainTeam;
        public string Name => DeckDefinition.Name;
        public string NameRespectingVariant
        {
            get
            {
                if (CharacterCard != null)
                {
                    return CharacterCard.Title;
                }
                return DeckDefinition.Name;
            }
        }

        public IEnumerable<TurnPhase> TurnPhases => _turnPhases;

        /// <summary>
        /// Includes non-real character cards; returns false with none, and any character that is
        /// neither hero nor villain team makes the result false.
        /// </summary>
        public bool IsIncapacitatedOrOutOfGame
        {
            get
            {
                var characters = GetAllCards(false).Where(c => c.IsCharacter && !c.IsOffToTheSide);
                if (characters.Count() > 0)
                {
                    return characters.All(c => (c.IsHero || c.IsVillainTeam) && c.IsIncapacitatedOrOutOfGame);
                }
                return false;
            }
        }

        public bool HasMultipleCharacterCards => CharacterCards.Count() > 1;

        /// <summary>
        /// All on an empty sequence is true, so a turn taker with no real character cards reports
        /// true here, unlike IsIncapacitatedOrOutOfGame.
        /// </summary>
        public bool IsIncapacitated
        {
            get
            {
                return CharacterCards.Where(c => c.IsRealCard).All(c => c.IsIncapacitated);
            }
        }

        public bool IsOutOfGame
        {
            get
            {
                return CharacterCards.Where(c => c.IsRealCard).All(c => c.IsOutOfGame);
            }
        }

        public string BackgroundColor { 
            get
            {
                if (CharacterCard != null)
                {
                    return CharacterCard.BackgroundColor;
                }
                return DeckDefinition.BackgroundColor;
            }
        }

        #region Public Methods
        public void DestroyCard(Card card)
        {
            MoveCard(card, Trash);
        }

        /// <summary>
        /// Combines matching locations of the turn taker with those each real owned card exposes
        /// through its own FindLocationsWhere.
        /// </summary>
        public IEnumerable<Location> FindLocationsWhere(Func<Location, bool> where)
        {
            List<Location> locations = new List<Location>();
            locations.AddRange(_locations.Where(where));
            foreach (var card in GetAllCards(true))
            {
                locations.AddRange(card.FindLocationsWhere(where));
            }
            return locations;
        }

        public IEnumerable<Card> GetAllCards(bool realCardsOnly = true)
        {
            if (realCardsOnly)
            {
                return OwnedCards.Where(c => c.IsRealCard);
            }
            return OwnedCards;
        }

        /// <summary>
        /// Both criteria methods consider real cards only.
        /// </summary>
        public bool HasCardsWhere(Func<Card, bool> cardCriteria)
        {
            return GetAllCards().Any(cardCriteria);
        }

        public IEnumerable<Card> GetCardsWhere(Func<Card, bool> cardCriteria)
        {
            return GetAllCards().Where(cardCriteria);
        }

        /// <summary>
        /// Matches the definition identifier and returns the first hit in _locations order; with
        /// copies in Deck and Trash, the Deck copy comes back.
        /// </summary>
        public Card GetCardByIdentifier(string identifier)
        {
            foreach(Location location in _locations)
            {
                Card card = location.Cards.Where(c => c.Definition.Identifier == identifier).FirstOrDefault();
                if (card != null)
                {
                    return card;
                }
            }
            return null;
        }

        public IEnumerable<Card> GetCardsAtLocation(Location location)
        {
            return location.Cards;
        }

        public IEnumerable<Card> GetCardsAtLocation(Location location, int numberOfCards, bool fromBottom = false)
        {
            if (fromBottom)
            {
                return location.GetBottomCards(numberOfCards);
            }
            return location.GetTopCards(numberOfCards);
        }

        public IEnumerable<Card> GetCardsByIdentifier(string identifier)
        {
            List<Card> cards = new List<Card>();
            foreach (Location location in _locations)
            {
                cards.AddRange(location.Cards.Where(card => card.Definition.Identifier == identifier));
            }
            return cards;
        }

        /// <summary>
        /// Returns null for cards outside _locations, such as those off to the side.
        /// </summary>
        public Location GetLocationContainingCard(Card card)
        {
            foreach(Location location in _locations)
            {
                if(location.HasCard(card))
                {
                    return location;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null after the last phase or when the phase is not in the list. The caller must
        /// treat that as the end of this turn taker's phases.
        /// </summary>
        public TurnPhase GetNextTurnPhase(TurnPhase turnPhase)
        {
            TurnPhase nextTurnPhase = null;
            // A hero or villain team whose character cards are all out of game jumps from its
            // start phase straight to its last phase.
            if(CharacterCards != null && CharacterCards.All(c => c.Location.IsOutOfGame)
                && ((IsHero || IsVillainTeam) && turnPhase.IsStart))
            {
                return _turnPhases.Last();
            }
            if (turnPhase.IsEphemeral)
            {
                // An ephemeral phase is located by turn taker and phase, and its successor is
                // copied with the same EphemeralSource so the ephemeral chain continues.
                TurnPhase normalPhase = _turnPhases.Where(tp => tp.TurnTaker == turnPhase.TurnTaker && tp.Phase == turnPhase.Phase).FirstOrDefault();
                if (normalPhase != null)
                {
                    int index = _turnPhases.IndexOf(normalPhase);
                    if (index >= 0 && index + 1 < _turnPhases.Count)
                    {
                        TurnPhase nextTp = _turnPhases[index + 1];
                        nextTurnPhase = new TurnPhase(nextTp.TurnTaker, nextTp.Phase, turnPhase.EphemeralSource);
                    }
                }
            }
            else
            {
                int index = _turnPhases.IndexOf(turnPhase);
                if (index >= 0 && index + 1 < _turnPhases.Count)
                {
                    nextTurnPhase = _turnPhases[index + 1];
                }
            }
            return nextTurnPhase;
        }

        /// <summary>
        /// Needs Game and Game.Journal to be usable for cards not found in this deck's definitions.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            //rebuild deck definition from identifier because that doesn't always serialize well across platforms!
            _deckDefinition = DeckDefinitionCache.GetDeckDefinition(Identifier);

            //rebuild all card definitions from identifiers because that doesn't always serialize well across platforms!
            //rehook up the cards to definitions so they don't point to deleted structs
            List<CardDefinition> definitions = GetCardDefinitionsConsideringPromoIdentifier(this.DeckDefinition, PromoIdentifier, CharacterPromoIdentifiers).ToList();
            if(DeckDefinition.SubDecks != null)
            {
                this.DeckDefinition.SubDecks.ForEach(sd =>
                {
                    // Unlike construction, sub-deck definitions here also apply the deck-level
                    // PromoIdentifier.
                    definitions.AddRange(GetCardDefinitionsConsideringPromoIdentifier(sd, PromoIdentifier, CharacterPromoIdentifiers));
                });
            }
            foreach (var card in OwnedCards)
            {
                //if this card's identifier matches the turntaker in the definition list, use its identifier; it is where it belongs
                var definition = definitions.FirstOrDefault(d => d.Identifier == card.Identifier);
                if (definition != null)
                {
                    //we're good
                    card.SetDefinition(definition);
                }
                else
                {
                    //it doesn't match, so check the Journal for an override
                    var overrideProperties = Game.Journal.GetCardPropertiesStringList(card, "OverrideTurnTaker");
                    if (overrideProperties != null)
                    {
                        // The override list's first entry is read as a deck identifier and its
                        // last entry as the card identifier.
                        string overrideIdentifier = overrideProperties.FirstOrDefault();
                        string cardIdentifier = overrideProperties.LastOrDefault();
                        if (overrideIdentifier != null)
                        {
                            DeckDefinition deckDef = DeckDefinitionCache.GetDeckDefinition(overrideIdentifier);
                            // Passing the card identifier as the promo swaps in a matching promo
                            // definition, and the filter below keeps the definition whose
                            // PromoIdentifierOrIdentifier equals it; when none matches, null is
                            // passed on.
                            IEnumerable<CardDefinition> cardDefs = GetCardDefinitionsConsideringPromoIdentifier(deckDef, cardIdentifier, null);
                            cardDefs = cardDefs.Where(cd => cd.PromoIdentifierOrIdentifier == cardIdentifier);
                            card.SetDefinition(cardDefs.FirstOrDefault());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The count is taken once and cards are taken from the highest index down, so each removal
        /// never shifts an index still to be visited.
        /// </summary>
        public void MoveAllCards(Location fromLocation, Location toLocation)
        {
            IEnumerable<Card> cardsToMove = fromLocation.Cards;
            int numberOfCardsToMove = cardsToMove.Count();
            for (int i = numberOfCardsToMove - 1; i >= 0; i--)
            {
                MoveCard(cardsToMove.ElementAt(i), toLocation);
            }
        }

        /// <summary>
        /// wasInPlay is read before removal. A card entering play gets a play index unless it has
        /// one, a card leaving play loses it, and a card staying in play is re-indexed only on
        /// request. When assignPlayIndex is false, all index bookkeeping is skipped.
        /// </summary>
        public void MoveCard(Card card, Location toLocation, bool toBottom = false, int offset = 0, bool assignPlayIndex = true, bool reassignPlayIndexIfAlreadyInPlay = false)
        {
            bool wasInPlay = card.IsInPlay;
            if (card.Location != null)
            {
                card.Location.RemoveCard(card);
            }
            toLocation.AddCard(card, toBottom, offset);

            if (assignPlayIndex)
            {
                if (!wasInPlay && card.IsInPlay)
                {
                    if (!card.PlayIndex.HasValue)
                    {
                        Game.AssignPlayCardIndex(card);
                    }
                }
                else if (wasInPlay && !card.IsInPlay)
                {
                    Game.RemovePlayCardIndex(card);
                }
                else if (wasInPlay && card.IsInPlay && reassignPlayIndexIfAlreadyInPlay)
                {
                    Game.RemovePlayCardIndex(card);
                    Game.AssignPlayCardIndex(card);
                }
            }
        }

        public void PlayCard(Card card)
        {
            MoveCard(card, PlayArea);
        }

        /// <summary>
        /// Placement order follows PutCards; unknown identifiers are skipped silently.
        /// </summary>
        public void PutIntoPlay(params string[] cardIdentifiers)
        {
            PutCards(cardIdentifiers, PlayArea);
        }

        public void PutInTrash(params string[] cardIdentifiers)
        {
            PutCards(cardIdentifiers, Trash);
        }

        public void PutOnDeck(Card card, bool toBottom = false)
        {
            MoveCard(card, Deck, toBottom);
        }

        /// <summary>
        /// Identifiers are placed in reverse so the first listed ends on top; for example,
        /// ["a","b"] puts b on top, then a. Duplicate identifiers take separate copies, because
        /// each matched card is removed from the list. With shouldShuffle the deck is shuffled first, so
        /// only the stacked cards have a known place.
        /// </summary>
        public void StackDeck(IEnumerable<string> cardIdentifiers, bool toBottom = false, bool takeFromAnywhere = false, bool shouldShuffle = false)
        {
            if (shouldShuffle)
            {
                Deck.ShuffleCards();
            }
            // The candidates are read after any shuffle; takeFromAnywhere swaps in all real owned
            // cards, so stacked cards can come from play or the trash.
            List<Card> matchingCardsList = Deck.Cards.Where(c => cardIdentifiers.Contains(c.Identifier)).ToList();
            if (takeFromAnywhere)
            {
                matchingCardsList = GetAllCards().Where(c => cardIdentifiers.Contains(c.Identifier)).ToList();
            }
            foreach (string cardIdentifier in cardIdentifiers.Reverse())
            {
                Card card = matchingCardsList.FirstOrDefault(c => c.Identifier == cardIdentifier);
                if (card != null)
                {
                    MoveCard(card, Deck, toBottom);
                    matchingCardsList.Remove(card);
                }
                else
                {
                    Log.Warning("StackDeck called identifier that could not be found in deck: " + cardIdentifier);
                }
            }
        }

        /// <summary>
        /// Stacks onto the top, takes cards only from the deck and does not shuffle.
        /// </summary>
        public void StackTopOfDeck(params string[] cardIdentifiers)
        {
            StackDeck(cardIdentifiers);
        }

        /// <summary>
        /// Returns null with a logged stack trace for non-heroes.
        /// </summary>
        public HeroTurnTaker ToHero()
        {
            if (IsHero)
            {
                return this as HeroTurnTaker;
            }
            Log.Warning("Tried to cast non-hero " + Name + " to hero!: " + new System.Diagnostics.StackTrace().ToString());
            return null;
        }

        public override string ToString()
        {
            return string.Format("[TurnTaker: Identifier={0}, CharacterCard={1}, IsActiveTurnTaker={2}, PromoIdentifier={3},\n\t_turnPhases=\n\t\t{4},\n\t_locations=\n\t\t{5}]",
                                 Identifier, CharacterCard, IsActiveTurnTaker, PromoIdentifier, _turnPhases.ToRecursiveString(",\n\t\t"),  _locations.ToRecursiveString(",\n\t\t"));
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Identifiers are placed in reverse, so the first listed ends on top; cards outside
        /// _locations are not found and are skipped.
        /// </summary>
        protected void PutCards(IEnumerable<string> cardIdentifiers, Location location, bool toBottom = false)
        {
            foreach (string cardIdentifier in cardIdentifiers.Reverse())
            {
                Card card = GetCardByIdentifier(cardIdentifier);
                if (card != null)
                {
                    MoveCard(card, location, toBottom);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Starts from a copy of the base definitions, then applies the deck promo followed by the
        /// character promos. Each found promo replaces every base definition with its Identifier,
        /// so promo X for card Y removes Y and adds X. An unmatched promo is logged and leaves the
        /// base.
        /// </summary>
        private IEnumerable<CardDefinition> GetCardDefinitionsConsideringPromoIdentifier(DeckDefinition deckDefinition, string promoIdentifier, IEnumerable<string> characterPromoIdentifiers)
        {
            List<CardDefinition> definitions = deckDefinition.CardDefinitions.ToList();
            List<string> promoIdentifiers = new List<string>();
            if (promoIdentifier != null)
            {
                promoIdentifiers.Add(promoIdentifier);
            }
            if (characterPromoIdentifiers != null)
            {
                promoIdentifiers.AddRange(characterPromoIdentifiers);
            }
            foreach (var identifier in promoIdentifiers)
            {
                var promoDefinition = deckDefinition.PromoCardDefinitions.FirstOrDefault(d => d.PromoIdentifier == identifier);
                if (promoDefinition != null)
                {
                    definitions.RemoveAll(d => d.Identifier == promoDefinition.Identifier);
                    definitions.Add(promoDefinition);
                }
                else
                {
                    Log.Warning("CardDefinition not found in " + deckDefinition.Identifier + " for promo card: " + identifier);
                }
            }
            return definitions;
        }
        #endregion

        #region virtuals


        /// <summary>
        /// Unlike GetCardByIdentifier, this searches owned cards in any location, off to the side
        /// included.
        /// </summary>
        public Card FindCard(string identifier, bool realCardsOnly = true)
        {
            return GetAllCards(realCardsOnly).Where(c => c.Identifier == identifier).FirstOrDefault();
        }

        /// <summary>
        /// Makes Count copies of each definition, numbered 0 to Count-1, so Count 3 gives copies 0,
        /// 1, 2 and Count 0 gives none. Foil status is keyed by PromoIdentifierOrIdentifier, and
        /// each card is both placed and recorded as owned.
        /// </summary>
        public void LoadCardsFromCardDefinitions(IEnumerable<CardDefinition> cardDefinitions, Location putInLocation, HashSet<string> foilCardIdentifiers)
        {
            foreach (CardDefinition cardDefinition in cardDefinitions)
            {
                for (int i = 0; i < cardDefinition.Count; i++)
                {
                    string promoIdentifier = cardDefinition.PromoIdentifierOrIdentifier;
                    bool isFoil = foilCardIdentifiers != null && foilCardIdentifiers.Contains(promoIdentifier);
                    Card card = new Card(cardDefinition, this, i, isFoil);
                    card.TokenPools.ForEach(tp => tp.SetToInitialValue());
                    putInLocation.AddCard(card);
                    OwnedCards.Add(card);
                }
            }
        }

        public void SetCharacterCard(Card newCard)
        {
            CharacterCard = newCard;
        }

        public Location FindSubDeck(string identifier)
        {
            return SubDecks.Where(d => d.Identifier == identifier).FirstOrDefault();
        }

        public Location FindSubPlayArea(string identifier)
        {
            return SubPlayAreas.Where(p => p.Identifier == identifier).FirstOrDefault();
        }

        /// <summary>
        /// Adds, for each card directly in the play area, its next-to cards and the cards in its
        /// under and below locations.
        /// </summary>
        public IEnumerable<Card> GetPlayAreaCards()
        {
            IEnumerable<Card> playAreaCards = PlayArea.Cards;

            List<Card> allCardsInPlayArea = playAreaCards.ToList();
            foreach (Card card in playAreaCards)
            {
                allCardsInPlayArea.AddRange(card.GetAllNextToCards(true));
                allCardsInPlayArea.AddRange(card.UnderLocation.Cards);
                allCardsInPlayArea.AddRange(card.BelowLocation.Cards);
            }
            return allCardsInPlayArea;
        }

        /// <summary>
        /// Keeps only the start and end phases and inserts one middle phase at index 1. An
        /// incapacitated hero gets UseIncapacitatedAbility, any other incapacitated turn taker
        /// keeps only start and end, and a restored one gets only PlayCard. It is virtual, so
        /// derived types can replace this.
        /// </summary>
        public virtual void UpdateTurnPhases(bool incapacitated)
        {
            _turnPhases.RemoveAll(t => !t.IsStart && !t.IsEnd);
            if (incapacitated)
            {
                if (IsHero)
                {
                    //heroes have extra abilities when incapacitated
                    TurnPhase tp = new TurnPhase(this, Phase.UseIncapacitatedAbility);
                    _turnPhases.Insert(1, tp);
                }
            }
            else
            {
                TurnPhase tp = new TurnPhase(this, Phase.PlayCard);
                _turnPhases.Insert(1, tp);
            }
        }

        public void PutInitialCardsIntoPlay()
        {
            foreach (string cardIdentifier in DeckDefinition.InitialCardIdentifiers)
            {
                // First throws if an initial identifier is not in the deck.
                Card card = Deck.Cards.Where(c => c.Definition.Identifier.Equals(cardIdentifier)).First();
                MoveCard(card, PlayArea);
                bool originalRecordingBool = Game.Journal.Recording;
                // Recording is forced on so the initial play is journaled, then restored to its
                // earlier value.
                Game.Journal.Recording = true;
                Game.Journal.RecordPlayCard(card, this, true, true, null);
                Game.Journal.Recording = originalRecordingBool;
                if (CharacterCard == null)
                {
                    CharacterCard = card;
                }
            }
        }

        /// <summary>
        /// Last throws on an empty phase list. While this turn taker's active phase is ephemeral,
        /// an End phase carrying the same ephemeral source is returned instead.
        /// </summary>
        public TurnPhase GetLastTurnPhase()
        {
            TurnPhase tp = TurnPhases.Last();
            TurnPhase currentPhase = Game.ActiveTurnPhase;
            if (currentPhase.TurnTaker == this && currentPhase.IsEphemeral)
            {
                //this may be an ephemeral end turn phase
                tp = new TurnPhase(this, Phase.End, currentPhase.EphemeralSource);
            }
            return tp;
        }

        public void AddOwnedCard(Card card)
        {
            OwnedCards.Add(card);
        }

        public void RemoveOwnedCard(Card card)
        {
            OwnedCards.Remove(card);
        }


        #endregion



    }
}
