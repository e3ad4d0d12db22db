/*
 * Controller for one turn taker. It owns a card controller for every card that turn taker has,
 * looks them up by card or identifier, and forwards most state queries to the TurnTaker model.
 * Game steps such as playing, shuffling and removing cards are coroutines: with Unity coroutines
 * they are yielded through StartCoroutine, otherwise ExhaustCoroutine runs them to the end at once
 * and a single null is yielded. TurnTakerControllerFactory picks a deck-specific subclass by
 * reflection, or falls back to a plain or hero controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class TurnTakerController
    {
        public TurnTakerController(TurnTaker turnTaker, GameController gameController)
        {
            TurnTaker = turnTaker;
            GameController = gameController;

            // All card controllers are created in this first pass before any
            // AddDependentSpecialStrings call in the second, so every controller exists when those
            // calls run.
            foreach (var card in turnTaker.GetAllCards())
            {
                string turnTakerOverride = null;
                // Only a card with no Definition reads the "OverrideTurnTaker" journal list; its
                // first entry, or null if the list is missing or empty, goes to the factory.
                if (card.Definition == null)
                {
					var overrideList = GameController.GetCardPropertyJournalEntryStringList(card, "OverrideTurnTaker");
					if (overrideList != null)
					{
						turnTakerOverride = overrideList.FirstOrDefault();
					}
                }

                var cardController = CardControllerFactory.CreateInstance(card, this, turnTakerOverride);
                _cardControllers.Add(cardController);
            }

            // Give all card controllers a chance to add string dependencies.
            foreach (CardController cardController in _cardControllers)
            {
                cardController.AddDependentSpecialStrings();
            }

            // The string maker is built only when there is a single character card, or when the
            // turn taker is neither a hero nor a villain team; otherwise it stays null.
            if (!HasMultipleCharacterCards || (!IsHero && !IsVillainTeam))
            {
                SpecialStringMaker = new SpecialStringMaker(this.CharacterCardController);
            }
        }

        /// <summary>
        /// Cache for CharacterCardController, refreshed whenever CharacterCard changes.
        /// </summary>
        private CharacterCardController _characterCardController;

        public bool CanPlayCards
        {
            get
            {
                // Asks GameController whether a PlayCardAction is currently allowed for this
                // controller.
                return GameController.CanPerformAction<PlayCardAction>(this, null, true);
            }
        }

        public virtual Card CharacterCard
        {
            get
            {
                return TurnTaker.CharacterCard;
            }
        }

        public IEnumerable<Card> CharacterCards
        {
            get
            {
                return TurnTaker.CharacterCards;
            }
        }

        public IEnumerable<CharacterCardController> CharacterCardControllers
        {
            get
            {
                // Evaluated lazily; a card whose controller is missing or is not a
                // CharacterCardController yields a null entry.
                return TurnTaker.CharacterCards.Select((Card c) => FindCardController(c) as CharacterCardController);
            }
        }

        public CharacterCardController CharacterCardController
        {
            get
            {
                // Heroes and villain teams with several character cards have no single character
                // controller; the request is logged as a warning and the lookup below still runs.
                if (HasMultipleCharacterCards && (IsHero || IsVillainTeam))
                {
                    Log.Warning("There was a request for " + Name + "'s character card controller, which is null.");
                }
                // The lookup runs again when nothing is cached or when CharacterCard now differs
                // from the cached controller's card; if the found controller is not a
                // CharacterCardController, the old cached value is returned.
                if (_characterCardController == null || _characterCardController.Card != CharacterCard)
                {
                    var cardController = FindCardController(CharacterCard);
                    if (cardController is CharacterCardController)
                    {
                        _characterCardController = (CharacterCardController)cardController;
                    }
                }	
                return _characterCardController;
            }
        }

        public GameController GameController { get; private set; }

        public bool IsActiveTurnTakerController
        {
            get
            {
                return TurnTaker.IsActiveTurnTaker;
            }
        }

        public bool IsHero
        {
            get
            {
                return this is HeroTurnTakerController;
            }
        }

        public bool IsVillain
        {
            get
            {
                return TurnTaker.IsVillain || IsVillainTeam;
            }
        }

        public bool IsVillainTeam
        {
            get
            {
                return TurnTaker.IsVillainTeam;
            }
        }

        public string Name
        {
            get
            {
                return TurnTaker.DeckDefinition.Name;
            }
        }

        public TurnTaker TurnTaker { get; private set; }

        public bool UseUnityCoroutines
        {
            get
            {
                return GameController.UseUnityCoroutines;
            }
        }

        protected SpecialStringMaker SpecialStringMaker;

        /// <summary>
        /// Duplicate adds are ignored, and because a HashSet has no fixed order, the FirstOrDefault
        /// lookups below give no ordering guarantee when several controllers match.
        /// </summary>
        private HashSet<CardController> _cardControllers = new HashSet<CardController>();

        protected virtual IEnumerable<SpecialString> SpecialStrings
        {
            get
            {
                // Null when no maker was built in the constructor, so
                // GetSpecialStringsForEffectsList can return null.
                return SpecialStringMaker != null ? SpecialStringMaker.GetSpecialStrings() : null;
            }
        }

        protected int H
        {
            get
            {
                return GameController.Game.H;
            }
        }

        /// <summary>
		/// Gets a value indicating whether this <see cref="Handelabra.Sentinels.Engine.Controller.TurnTakerController"/> is incapacitated.
		/// </summary>
		/// <value><c>true</c> if is incapacitated; otherwise, <c>false</c>.</value>
		public virtual bool IsIncapacitated
		{
			get
			{
				return TurnTaker.IsIncapacitated;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Handelabra.Sentinels.Engine.Controller.TurnTakerController"/> is incapacitated or out of game.
		/// </summary>
		/// <value><c>true</c> if is incapacitated or out of game; otherwise, <c>false</c>.</value>
		public virtual bool IsIncapacitatedOrOutOfGame
		{
			get
			{
				return TurnTaker.IsIncapacitatedOrOutOfGame;
			}
		}

		public bool HasMultipleCharacterCards
		{
			get
			{
				return TurnTaker.HasMultipleCharacterCards;
			}
		}

        public virtual void AddTriggers()
        {

        }

        /// <summary>
        /// Gets the list of SpecialStrings to use in effect description templates.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SpecialString> GetSpecialStringsForEffectsList()
        {
            return SpecialStrings;
        }

        public CardController FindCardController(Card card)
        {
            // Matches on each controller's CardWithoutReplacements rather than Card; returns null
            // when nothing matches.
            return _cardControllers.FirstOrDefault((CardController c) => c.CardWithoutReplacements.Equals(card));
        }

        public CardController FindCardController(string identifier)
        {
            // Matches on Card.Identifier; returns null when nothing matches.
            return _cardControllers.FirstOrDefault((CardController c) => c.Card.Identifier == identifier);
        }

        /// <summary>
        /// Return all card controllers at the specified <see cref="Location"/>.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public IEnumerable<CardController> GetCardControllersAtLocation(Model.Location location)
        {
            // Returns the controllers held in _cardControllers for the cards at the location.
            return from card in GetCardsAtLocation(location) select FindCardController(card);
        }

        /// <summary>
        /// Return all cards at the specified <see cref="Location"/>.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public IEnumerable<Card> GetCardsAtLocation(Model.Location location)
        {
            return TurnTaker.GetCardsAtLocation(location);
        }

        public void PutOnDeck(Card card, bool toBottom = false)
        {
            TurnTaker.PutOnDeck(card, toBottom);
        }

        /// <summary>
        /// The base start routine only yields once, so callers always get a coroutine they can
        /// drive.
        /// </summary>
        public virtual IEnumerator StartGame()
        {
            yield return null;
        }

        /// <summary>
        /// Throws InvalidCastException for a non-hero controller; FindDecisionMaker checks IsHero
        /// first and returns null instead.
        /// </summary>
        public HeroTurnTakerController ToHero()
        {
            return (HeroTurnTakerController)this;
        }

        public HeroTurnTakerController FindDecisionMaker()
        {
            if (this.IsHero)
            {
                return ToHero();
            }

            return null;
        }

        protected IEnumerator PutCardsIntoPlay_ShuffleDeck(LinqCardCriteria cardCriteria, int numberOfCards)
        {
            // Takes the first numberOfCards matches in deck order, or fewer if fewer match; ToList
            // fixes the set before playing moves cards out of the deck.
            var cards = TurnTaker.Deck.Cards.Where(cardCriteria.Criteria).Take(numberOfCards).ToList();
            
            // Finding nothing only logs a warning; the deck is still shuffled below.
            if (cards.Count() == 0)
            {
                Log.Warning("There were no " + cardCriteria.GetDescription() + " found in " + TurnTaker.Deck.GetFriendlyName() + ".");
            }

            foreach (var card in cards)
            {
                IEnumerator playCoroutine = GameController.PlayCard(this, card, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(playCoroutine);
                    yield return null;
                }
            }

            // The shuffle runs once after all plays, with no card source.
            IEnumerator shuffleCoroutine = GameController.ShuffleCards(TurnTaker.Deck, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(shuffleCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(shuffleCoroutine);
                yield return null;
            }
        }

        protected IEnumerator PutCardIntoPlay_ShuffleDeck(string identifier)
        {
            // The description is used in the warning above, e.g. identifier X gives 'There were no
            // named "X" found in' plus the deck name; at most one matching card is played.
            IEnumerator putCoroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.Identifier == identifier, "named \"" + identifier + "\""), 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(putCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(putCoroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Returns true if, to the best of the TurnTakerController's knowledge, the game is currently possible to win.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsGameWinnable()
        {
            return true;
        }

        #region Find cards with certain properties

        /// <summary>
        /// Returns all cards in TurnTaker that match the given filter
        /// </summary>
        /// <param name="cardCriteria"></param>
        /// <returns></returns>
        public IEnumerable<Card> FindCardsWhere(Func<Card, bool> cardCriteria)
        {
            // Searches only this TurnTaker's cards.
            return TurnTaker.GetAllCards().Where(cardCriteria);
        }

        #endregion // Find cards with certain properties

        #region Actions
        /// <summary>
        /// Remove all cards from game that match the given criteria
        /// </summary>
        /// <param name="cardCriteria"></param>
        /// <returns></returns>
        public IEnumerator RemoveCardsFromGame(Func<Card, bool> cardCriteria)
        {
            // Every matching card this turn taker has, wherever it is, is moved to OutOfGame in
            // one bulk move.
            IEnumerator moveFromDiscardsCoroutine = GameController.BulkMoveCards(
                this,
                FindCardsWhere(cardCriteria),
                TurnTaker.OutOfGame
            );
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(moveFromDiscardsCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(moveFromDiscardsCoroutine);
                yield return null;
            }
        }

        #endregion // Actions

        /// <summary>
        /// Registration and card ownership are changed together; RemoveCardController reverses
        /// both, so the controller set and the owned cards stay in step.
        /// </summary>
        public void AddCardController(CardController card)
        {
            _cardControllers.Add(card);
            TurnTaker.AddOwnedCard(card.Card);
        }

        public void RemoveCardController(CardController card)
        {
            _cardControllers.Remove(card);
            TurnTaker.RemoveOwnedCard(card.Card);
        }
    }

    public static class TurnTakerControllerFactory
    {
        /// <summary>
        /// Builds the controller for a turn taker, preferring a deck-specific class found by name.
        /// </summary>
        public static TurnTakerController CreateInstance(TurnTaker turnTaker, GameController gameController)
        {
            TurnTakerController controller = null;

            // For DeckDefinition.Identifier "Foo" this gives
            // "Handelabra.Sentinels.Engine.Controller.Foo.FooTurnTakerController"; with no
            // assembly name, Type.GetType looks only in the calling assembly and mscorlib, and
            // returns null if the type is not found.
            var fullClassName = string.Format("Handelabra.Sentinels.Engine.Controller.{0}.{0}TurnTakerController", turnTaker.DeckDefinition.Identifier);

            try
            {
                var type = Type.GetType(fullClassName);
                if (type != null)
                {
                    // The class needs a constructor taking (TurnTaker, GameController); a missing
                    // constructor or one that throws is caught below, its message is logged, and
                    // the fallback is used.
                    object instance = Activator.CreateInstance(type, new object[] { turnTaker, gameController });
                    if (instance != null && instance is TurnTakerController)
                    {
                        controller = (TurnTakerController)instance;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }

            // The fallback is a HeroTurnTakerController for a HeroTurnTaker, so IsHero and ToHero
            // work for heroes without a custom class.
            if (controller == null)
            {
                // controller was null, default to a standard TurnTakerController
                if (turnTaker is HeroTurnTaker)
                {
                    controller = new HeroTurnTakerController(turnTaker, gameController);
                }
                else
                {
                    controller = new TurnTakerController(turnTaker, gameController);
                }
            }

            return controller;
        }
    }
}
