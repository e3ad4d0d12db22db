/*
 * Decides whether a promo card gets unlocked during a game, using a set of query helpers over the
 * live game state and its journal of past actions. Subclasses supply IsUnlockPossibleThisGame and
 * CheckForUnlock, and may override IsFlagPossibleThisGame and CheckForFlags to record progress
 * between games. Every helper reads through the GameController passed to the constructor, either
 * directly or via its Game and Journal. Flags are stored as persistent view values keyed by
 * string, so a condition met in one game can count toward an unlock in a later one. The Card
 * property builds a detached copy of the promo card from its deck definition for display, separate
 * from any card in the running game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Abstract base for one promo card's unlock rule; the two identifiers choose which promo card
    /// Card builds, and the protected helpers are the toolkit subclasses use to test conditions.
    /// </summary>
    public abstract class PromoCardUnlockController
    {
        public bool IsUnlocked;
        public bool ContinueCheckingForFlags;
        /// <summary>
        /// Every helper and property goes through this controller, so it must be non-null before
        /// anything else on the class is used; it is assigned only in the constructor here.
        /// </summary>
        protected GameController GameController;
        /// <summary>
        /// Cache for the Card property; it stays null until a matching definition is found, so a
        /// failed lookup is retried on each later access.
        /// </summary>
        private Card _card;

        /// <summary>
        /// Looked up on each access rather than stored, so it always reflects the game the
        /// controller currently holds.
        /// </summary>
        public Journal Journal
        {
            get
            {
                return this.GameController.Game.Journal;
            }
        }

        public bool IsGameAdvanced
        {
            get
            {
                return this.GameController.Game.IsAdvanced;
            }
        }

        /// <summary>
        /// Counts every hero turn taker in the game, with no filter on whether that hero is still
        /// active.
        /// </summary>
        public int NumberOfHeroes
        {
            get
            {
                return this.GameController.Game.TurnTakers.Where(tt => tt.IsHero).Count();
            }
        }

        /// <summary>
        /// Returns null when either identifier is null or the deck has no promo definition with
        /// PromoIdentifier; once built, the same instance is returned on every later call.
        /// </summary>
        public Card Card
		{
			get
			{
			    if (_card == null)
                {
                    if (TurnTakerIdentifier != null && PromoIdentifier != null)
                    {
                        DeckDefinition deckDefinition = DeckDefinitionCache.GetDeckDefinition(TurnTakerIdentifier);
                        // Only the first promo definition whose PromoIdentifier matches is used;
                        // any other definitions with the same identifier are ignored.
                        CardDefinition cardDefinition = deckDefinition.PromoCardDefinitions.Where(c => c.PromoIdentifier == PromoIdentifier).FirstOrDefault();
                        if (cardDefinition != null)
                        {
                            // A new turn taker is created only to own the card, so the result
                            // belongs to no turn taker of the running game.
                            TurnTaker throwAwayTurnTaker = new TurnTaker(null, deckDefinition, PromoIdentifier, null, false, null, false);
                            _card = new Card(cardDefinition, throwAwayTurnTaker, 0, false);
                            // The card is placed in that throwaway turn taker's out-of-game
                            // location, so it has a location without being in play anywhere.
                            _card.Location = throwAwayTurnTaker.OutOfGame;
                        }
                    }
                }
                return _card;
			}
		}

        public string TurnTakerIdentifier { get; private set; }

        public string PromoIdentifier { get; private set; }

        public PromoCardUnlockController(GameController gameController, string turnTakerIdentifier, string promoIdentifier)
        {
            GameController = gameController;
            TurnTakerIdentifier = turnTakerIdentifier;
            PromoIdentifier = promoIdentifier;
        }

        /// <summary>
        /// Defaults to false; a subclass overrides this to take part in flag tracking for the
        /// current game.
        /// </summary>
        public virtual bool IsFlagPossibleThisGame()
        {
            return false;
        }

        /// <summary>
        /// No-op by default; subclasses that track flags inspect each action here and call SetFlag.
        /// </summary>
        public virtual void CheckForFlags(GameAction action)
        {
        }

        public abstract bool IsUnlockPossibleThisGame();

        public abstract bool CheckForUnlock(GameAction action);

        /// <summary>
        /// Reads a persistent bool stored under key; pairs with SetFlag, which writes under the
        /// same key.
        /// </summary>
        protected bool HasFlagBeenSetToTrue(string key)
        {
            return GameController.GetPersistentValueFromView<bool>(key);
        }

        protected void SetFlag(string key, bool value)
        {
            GameController.SetPersistentValueInView(key, value);
        }

        /// <summary>
        /// With no second identifier, only turn taker presence is checked. If the identifier
        /// matches a character card's Identifier, that card must have no PromoIdentifier, so only
        /// the base version counts. Otherwise some character card must carry that PromoIdentifier.
        /// For example, IsInGame("A", "P") is true only when A is in play and one of A's character
        /// cards has promo identifier P. The turn taker controller is looked up only after presence
        /// is confirmed.
        /// </summary>
        protected bool IsInGame(string turnTakerIdentifier, string characterOrPromoIdentifier = null)
        {
            bool inGame = GameController.IsTurnTakerInGame(turnTakerIdentifier);
            if (inGame && characterOrPromoIdentifier != null)
            {
                TurnTakerController turnTakerController = GameController.FindTurnTakerController(turnTakerIdentifier);
                Card characterCard = turnTakerController.CharacterCards.Where(c => c.Identifier == characterOrPromoIdentifier).FirstOrDefault();
                if (characterCard != null)
                {
                    inGame &= characterCard.Definition.PromoIdentifier == null;
                }
                else
                {
                    inGame &= turnTakerController.CharacterCards.Any(c => c.Definition.PromoIdentifier == characterOrPromoIdentifier);
                }
            }
            return inGame;
        }

        /// <summary>
        /// Every listed turn taker must pass IsInGame; an empty array returns true. The dictionary
        /// is keyed by turn taker identifier, and a missing key means that turn taker has no
        /// character or promo requirement.
        /// </summary>
        protected bool AreInGame(string[] turnTakerIdentifiers, Dictionary<string, string> characterOrPromoIdentifiers = null)
        {
            foreach (string turnTakerIdentifier in turnTakerIdentifiers)
            {
                string characterOrPromoIdentifier = null;
                if (characterOrPromoIdentifiers != null && characterOrPromoIdentifiers.ContainsKey(turnTakerIdentifier))
                {
                    characterOrPromoIdentifier = characterOrPromoIdentifiers[turnTakerIdentifier];
                }
                if (!IsInGame(turnTakerIdentifier, characterOrPromoIdentifier))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every listed turn taker must fail IsInGame; an empty array returns true. When a
        /// character or promo identifier is given, a turn taker that is present with a different
        /// version still counts as not in game.
        /// </summary>
        protected bool AreNotInGame(string[] turnTakerIdentifiers, Dictionary<string, string> characterOrPromoIdentifiers = null)
        {
            foreach (string turnTakerIdentifier in turnTakerIdentifiers)
            {
                string characterOrPromoIdentifier = null;
                if (characterOrPromoIdentifiers != null && characterOrPromoIdentifiers.ContainsKey(turnTakerIdentifier))
                {
                    characterOrPromoIdentifier = characterOrPromoIdentifiers[turnTakerIdentifier];
                }
                if (IsInGame(turnTakerIdentifier, characterOrPromoIdentifier))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches a card by its Identifier, or a promo card by its PromoIdentifier, across all
        /// cards FindCardsWhere searches, with no check on where the card is.
        /// </summary>
        protected bool IsCharacterInGame(string cardIdentifier)
        {
            return GameController.FindCardsWhere(c => c.Identifier == cardIdentifier || (c.IsPromoCard && c.Definition.PromoIdentifier == cardIdentifier)).Count() > 0;
        }

        /// <summary>
        /// Matches played cards by Identifier, so any copy sharing the identifier counts.
        /// </summary>
        protected bool WasPlayedThisTurn(string identifier)
        {
            return GameController.Game.Journal.PlayCardEntriesThisTurn().Any(e => e.CardPlayed.Identifier == identifier);
        }

        protected bool WasPlayedThisGame(string identifier)
        {
            return GameController.Game.Journal.PlayCardEntries().Any(p => p.CardPlayed.Identifier == identifier);
        }

        protected IEnumerable<UsePowerJournalEntry> GetUsePowerEntriesThisTurn()
        {
            return GameController.Game.Journal.UsePowerEntriesThisTurn();
        }

        protected IEnumerable<DealDamageJournalEntry> GetDealDamageEntriesThisTurn()
        {
            return GameController.Game.Journal.DealDamageEntriesThisTurn();
        }

        protected IEnumerable<GainHPJournalEntry> GetGainHPEntriesThisTurn()
        {
            return GameController.Game.Journal.GainHPEntriesThisTurn();
        }

        /// <summary>
        /// Returns false for any action that is not a FlipCardAction, so callers can pass every
        /// action through unchecked.
        /// </summary>
        protected bool DidJustFlip(GameAction action, string identifier)
        {
            return action is FlipCardAction && DidJustFlip((FlipCardAction)action, identifier);
        }

        protected bool DidJustFlip(FlipCardAction action, string identifier)
        {
            return action.CardToFlip.Card.Identifier == identifier;
        }

        protected bool IsInPlayAndNotUnderCard(string identifier)
        {
            return GameController.IsCardInPlayAndNotUnderCard(identifier);
        }

        /// <summary>
        /// Uses IsInPlayAndHasGameText as the test, combined with the caller's criteria; true if at
        /// least one card satisfies both.
        /// </summary>
        protected bool IsInPlayAndNotUnderCard(Func<Card, bool> criteria)
        {
            return GameController.FindCardsWhere(c => c.IsInPlayAndHasGameText && criteria(c)).Count() > 0;
        }

        protected bool AreInPlayAndNotUnderCard(IEnumerable<string> identifiers)
        {
            return identifiers.All(s => IsInPlayAndNotUnderCard(s));
        }

        /// <summary>
        /// True when no card matches the criteria, because All over an empty set is true.
        /// </summary>
        protected bool AreAllInPlay(Func<Card, bool> cardCriteria)
        {
            return GameController.FindCardsWhere(cardCriteria).All(c => c.IsInPlayAndHasGameText);
        }

        /// <summary>
        /// Unlike AreAllInPlay, this tests IsInPlay only, so a matching card counts even when its
        /// in-play location gives it no game text.
        /// </summary>
        protected bool AreAnyInPlay(Func<Card, bool> cardCriteria)
        {
            return GameController.FindCardsWhere(cardCriteria).Any(c => c.IsInPlay);
        }

        /// <summary>
        /// Looks only at single-card move entries this turn whose origin was in play and not under
        /// a card; bulk move entries are not consulted here.
        /// </summary>
        protected bool WasInPlayBeforeMoveThisTurn(string identifier)
        {
            return Journal.MoveCardEntriesThisTurn().Any(m => m.Card.Identifier == identifier && m.FromLocation.IsInPlayAndNotUnderCard);
        }

        protected bool WasInPlayBeforeMoveThisTurn(Func<Card, bool> cardCriteria)
        {
            return Journal.MoveCardEntriesThisTurn().Where(e => cardCriteria(e.Card)).Any(m => m.FromLocation.IsInPlayAndNotUnderCard);
        }

        /// <summary>
        /// Checks both single-card and bulk move entries this turn; in either case the move must go
        /// from in play (not under a card) to an out-of-game location.
        /// </summary>
        protected bool WasMovedFromInPlayToOutOfGameThisTurn(string identifier)
        {
            IEnumerable<MoveCardJournalEntry> moveCardEntries = Journal.MoveCardEntriesThisTurn();
            IEnumerable<BulkMoveCardsJournalEntry> bulkMoveCardsEntries = Journal.BulkMoveCardsEntriesThisTurn();
            bool tookCardOut = moveCardEntries.Any(m => m.Card.Identifier == identifier && m.FromLocation.IsInPlayAndNotUnderCard && m.ToLocation.IsOutOfGame);
            bool bulkTookCardOut = bulkMoveCardsEntries.Any(m => m.Cards.Any(c => c.Identifier == identifier) && m.FromLocation.IsInPlayAndNotUnderCard && m.ToLocation.IsOutOfGame);
            return tookCardOut || bulkTookCardOut;
        }

        /// <summary>
        /// Every identifier must pass; an empty sequence returns true.
        /// </summary>
        protected bool WereCardsMovedFromInPlayToOutOfGameThisTurn(IEnumerable<string> identifiers)
        {
            return identifiers.All(i => WasMovedFromInPlayToOutOfGameThisTurn(i));
        }

        /// <summary>
        /// A null additionalCriteria is replaced with one that accepts every entry, so only the
        /// identifier filter applies.
        /// </summary>
        protected bool WasDestroyedThisTurn(string cardIdentifier, Func<DestroyCardJournalEntry, bool> additionalCriteria = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (e => true);
            }
            return Journal.DestroyCardEntriesThisTurn().Any(e => e.Card.Identifier == cardIdentifier && additionalCriteria(e));
        }

        protected bool IsCardFlipped(string cardIdentifier)
        {
            return GameController.FindCardController(cardIdentifier).Card.IsFlipped;
        }

        protected bool DidDealMostRecentDamage(string damageSourceIdentifier, string targetIdentifier, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            return DidDealMostRecentDamage(c => c.Identifier == damageSourceIdentifier, targetIdentifier, additionalCriteria);
        }

        /// <summary>
        /// The most recent damage to the target is found first, and only then are source and extra
        /// criteria tested on that single entry. If a different source hit the target afterwards,
        /// the result is false even though the wanted source dealt damage earlier. Entries with a
        /// null source card also give false.
        /// </summary>
        protected bool DidDealMostRecentDamage(Func<Card, bool> damageSourceCriteria, string targetIdentifier, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (e => true);
            }
            DealDamageJournalEntry mostRecentDamageEntry = Journal.MostRecentDealDamageEntry(e => e.TargetCard.Identifier == targetIdentifier);
            return mostRecentDamageEntry != null && mostRecentDamageEntry.SourceCard != null && damageSourceCriteria(mostRecentDamageEntry.SourceCard) && additionalCriteria(mostRecentDamageEntry);
        }

        /// <summary>
        /// Cards without hit points return false rather than being treated as at zero.
        /// </summary>
        protected bool AreHitPointsZeroOrLess(string cardIdentifier)
        {
            if (GameController.FindCardController(cardIdentifier).Card.HitPoints.HasValue)
            {
                return GameController.FindCardController(cardIdentifier).Card.HitPoints.Value <= 0;
            }
            return false;
        }

        protected bool IsTarget(string cardIdentifier)
        {
            return GameController.FindCardController(cardIdentifier).Card.IsTarget;
        }

        /// <summary>
        /// True when the given source dealt the latest damage to the target and the target now has
        /// zero or fewer hit points. For example, a source hitting a 3 HP target for 3 gives 0 HP
        /// and true; if another source hits the target afterwards, the result is false.
        /// </summary>
        protected bool DidDealFinalDamage(string damageSourceIdentifier, string targetIdentifier, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            return DidDealMostRecentDamage(damageSourceIdentifier, targetIdentifier, additionalCriteria) && AreHitPointsZeroOrLess(targetIdentifier);
        }

        /// <summary>
        /// Looks for a single damage entry this turn, not a total, that is strictly greater than
        /// amount. With amount 4, one hit of 5 gives true, and two hits of 4 give false. Sources
        /// are compared by card reference, and an unknown identifier gives false.
        /// </summary>
        protected bool HasDealtMoreDamageInOneShotThisTurn(string damageSourceIdentifier, int amount, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            Card sourceCard = FindCard(damageSourceIdentifier);
            bool dealtEnough = false;
            if (sourceCard != null)
            {
                IEnumerable<DealDamageJournalEntry> entriesThisTurn = GetDealDamageEntriesThisTurn();
                if (additionalCriteria != null)
                {
                    entriesThisTurn = entriesThisTurn.Where(additionalCriteria);
                }
                foreach (DealDamageJournalEntry entry in entriesThisTurn)
                {
                    if (entry.SourceCard == sourceCard && entry.Amount > amount)
                    {
                        dealtEnough = true;
                        break;
                    }
                }
            }
            return dealtEnough;
        }

        /// <summary>
        /// Sums every matching damage entry to the target this turn and requires a total strictly
        /// greater than amount. For example, with amount 5, hits of 3 and 3 give 6 and true. Once
        /// the total passes amount, the flag stays true. A missing card or a non-target gives
        /// false.
        /// </summary>
        protected bool HasTakenMoreDamageThisTurn(string targetIdentifier, int amount, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            Card targetCard = FindCard(targetIdentifier);
            bool takenEnough = false;
            if (targetCard != null && targetCard.IsTarget)
            {
                int totalDamageThisTurn = 0;
                IEnumerable<DealDamageJournalEntry> entriesThisTurn = GetDealDamageEntriesThisTurn();
                if (additionalCriteria != null)
                {
                    entriesThisTurn = entriesThisTurn.Where(additionalCriteria);
                }
                foreach (DealDamageJournalEntry entry in entriesThisTurn)
                {
                    if (entry.TargetCard == targetCard)
                    {
                        totalDamageThisTurn += entry.Amount;
                    }
                    if (totalDamageThisTurn > amount)
                    {
                        takenEnough = true;
                    }
                }
            }
            return takenEnough;
        }

        /// <summary>
        /// Works like HasTakenMoreDamageThisTurn but over this turn's HP-gain entries only. With
        /// amount 2, gains of 1 and 2 total 3 and give true. A missing card or a non-target gives
        /// false.
        /// </summary>
        protected bool HasHealedMoreHP(string targetIdentifier, int amount, Func<GainHPJournalEntry, bool> additionalCriteria = null)
        {
            Card targetCard = FindCard(targetIdentifier);
            bool gainedEnough = false;
            if (targetCard != null && targetCard.IsTarget)
            {
                int totalHPGainedThisTurn = 0;
                IEnumerable<GainHPJournalEntry> entriesThisTurn = GetGainHPEntriesThisTurn();
                if (additionalCriteria != null)
                {
                    entriesThisTurn = entriesThisTurn.Where(additionalCriteria);
                }
                foreach (GainHPJournalEntry entry in entriesThisTurn)
                {
                    if (entry.TargetCard == targetCard)
                    {
                        totalHPGainedThisTurn += entry.Amount;
                    }
                    if (totalHPGainedThisTurn > amount)
                    {
                        gainedEnough = true;
                    }
                }
            }
            return gainedEnough;
        }

        /// <summary>
        /// For a hero character card, the cause of the most recent matching damage must be the same
        /// card recorded as the source of the target's most recent flip, which ties the damage to
        /// that flip. For other targets, the source of the most recent matching damage is passed to
        /// the string overload, which checks the latest damage again and requires zero or fewer hit
        /// points.
        /// </summary>
        protected bool DidDealFinalDamage(Func<Card, bool> damageSourceCriteria, string targetIdentifier, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            DealDamageJournalEntry mostRecentDamageEntry = FindMostRecentDamage(damageSourceCriteria, targetIdentifier, additionalCriteria);
            if (GameController.FindCardController(targetIdentifier) is HeroCharacterCardController)
            {
                FlipCardJournalEntry entry = FindMostRecentFlip(targetIdentifier);
                return mostRecentDamageEntry != null && entry != null && mostRecentDamageEntry.CardThatCausedDamageToOccur == entry.CardSource;
            }
            else
            {
                return (mostRecentDamageEntry?.SourceCard != null) && DidDealFinalDamage(mostRecentDamageEntry.SourceCard.Identifier, targetIdentifier, additionalCriteria);
            }
        }

        /// <summary>
        /// True if any character card of a hero selected by heroCriteria was flipped at any point
        /// this game.
        /// </summary>
        protected bool WasEverIncapacitated(Func<HeroTurnTakerController, bool> heroCriteria)
        {
            return GameController.FindHeroTurnTakerControllers().Where(heroCriteria).SelectMany(h => h.CharacterCards).Any(c => Journal.WasCardFlippedThisGame(c));
        }

        /// <summary>
        /// Unlike DidDealMostRecentDamage, all filters are applied before picking the newest entry,
        /// so this returns the latest damage from a matching source even if other sources hit the
        /// target later. Entries with no source card are skipped, and the result is null when
        /// nothing matches.
        /// </summary>
        protected DealDamageJournalEntry FindMostRecentDamage(Func<Card, bool> damageSourceCriteria, string targetIdentifier, Func<DealDamageJournalEntry, bool> additionalCriteria = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (e => true);
            }
            return Journal.MostRecentDealDamageEntry(e => e.SourceCard != null && e.TargetCard.Identifier == targetIdentifier && damageSourceCriteria(e.SourceCard) && additionalCriteria(e));
        }

        protected DealDamageJournalEntry FindMostRecentDealDamageEntry(Func<DealDamageJournalEntry, bool> criteria)
        {
            return Journal.MostRecentDealDamageEntry(criteria);
        }

        protected DestroyCardJournalEntry FindMostRecentDestroy(string targetIdentifier)
        {
            return Journal.MostRecentDestroyCardEntry(e => e.Card.Identifier == targetIdentifier);
        }

        protected DestroyCardJournalEntry FindMostRecentDestroy(Func<DestroyCardJournalEntry, bool> criteria)
        {
            return Journal.MostRecentDestroyCardEntry(criteria);
        }

        protected FlipCardJournalEntry FindMostRecentFlip(string cardIdentifier)
        {
            return Journal.MostRecentFlipCardEntry(e => e.Card.Identifier == cardIdentifier);
        }
        /// <summary>
        /// Only a successful GameOverAction counts, so an unsuccessful one never reports game over.
        /// </summary>
        protected bool IsGameOver(GameAction gameAction)
        {
            return gameAction.IsSuccessful && gameAction is GameOverAction;
        }

        /// <summary>
        /// A null endingResult accepts any victory; otherwise the action's EndingResult must equal
        /// it. For example, passing a specific ending narrows the check to victories with that
        /// ending.
        /// </summary>
        protected bool IsGameOverVictory(GameAction gameAction, EndingResult? endingResult = null)
        {
            if (IsGameOver(gameAction))
            {
                GameOverAction gameOverAction = gameAction as GameOverAction;
                if (gameOverAction.ResultIsVictory)
                {
                    return !endingResult.HasValue || gameOverAction.EndingResult == endingResult.Value;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of IsGameOverVictory for results that are not victories, with the same optional
        /// EndingResult filter.
        /// </summary>
        protected bool IsGameOverDefeat(GameAction gameAction, EndingResult? endingResult = null)
        {
            if (IsGameOver(gameAction))
            {
                GameOverAction gameOverAction = gameAction as GameOverAction;
                if (!gameOverAction.ResultIsVictory)
                {
                    return !endingResult.HasValue || gameOverAction.EndingResult == endingResult.Value;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches the whole game's journal, not just this turn, for set-HP entries from the given
        /// source card that also pass the optional criteria.
        /// </summary>
        protected bool DidSetHPThisGame(string cardSourceIdentifier, Func<SetHPJournalEntry, bool> additionalCriteria = null)
        {
            if (additionalCriteria == null)
            {
                additionalCriteria = (e => true);
            }
            return Journal.QueryJournalEntries<SetHPJournalEntry>(e => e.CardSource.Identifier == cardSourceIdentifier && additionalCriteria(e)).Count() > 0;
        }

        protected bool WasJustPlayed(GameAction gameAction, string identifier)
        {
            return gameAction is PlayCardAction && ((PlayCardAction)gameAction).CardToPlay.Identifier == identifier;
        }

        /// <summary>
        /// Requires a MoveCardAction for that identifier whose origin is in play and not under a
        /// card and whose destination is a trash; any other action returns false.
        /// </summary>
        protected bool WasJustMovedToTrashFromPlay(GameAction gameAction, string identifier)
        {
            if (gameAction is MoveCardAction)
            {
                MoveCardAction moveCardAction = gameAction as MoveCardAction;
                if (moveCardAction.CardToMove.Identifier == identifier && moveCardAction.Origin.IsInPlayAndNotUnderCard && moveCardAction.Destination.IsTrash)
                {
                    return true;
                }
            }
            return false;
        }

        protected bool HasVillainEverBeenDefeated(string characterIdentifier)
        {
            return GameController.HasVillainEverBeenDefeated(characterIdentifier);
        }

        protected IEnumerable<Card> FindCardsWhere(Func<Card, bool> cardCriteria)
        {
            return GameController.FindCardsWhere(cardCriteria);
        }

        protected Card FindCard(string identifier)
        {
            return GameController.FindCard(identifier);
        }

        protected CardController FindCardController(Card card)
        {
            return GameController.FindCardController(card);
        }

        protected CardController FindCardController(string identifier)
        {
            return FindCardController(FindCard(identifier));
        }

        protected int FindNumberOfCardsDestroyedThisGame(Func<DestroyCardJournalEntry, bool> entryCriteria)
        {
            return Journal.QueryJournalEntries<DestroyCardJournalEntry>(entryCriteria).Count();
        }

        /// <summary>
        /// A turn taker that is not a hero always returns false; a hero returns true when
        /// incapacitated or out of the game.
        /// </summary>
        protected bool IsIncapacitated(string turnTakerIdentifier)
        {
            TurnTakerController turnTakerController = GameController.FindTurnTakerController(turnTakerIdentifier);
            return turnTakerController.IsHero && turnTakerController.ToHero().IsIncapacitatedOrOutOfGame;
        }

        protected bool? FindCardProperty(Card card, string key)
        {
            return GameController.GetCardPropertyJournalEntryBoolean(card, key);
        }

        protected T GetPersistentValueFromView<T>(string key)
        {
            return GameController.GetPersistentValueFromView<T>(key);
        }

        protected void SetPersistentValueInView<T>(string key, T value)
        {
            GameController.SetPersistentValueInView(key, value);
        }

        protected bool IsOnlyNonIncapacitatedHero(string ttIdentifier, string characterIdentifier)
        {
            return GameController.IsOnlyNonIncapacitatedHero(ttIdentifier, characterIdentifier);
        }

        protected bool IsOnlyIncapacitatedHero(string ttIdentifier, string characterIdentifier)
        {
            return GameController.IsOnlyIncapacitatedHero(ttIdentifier, characterIdentifier);
        }

        /// <summary>
        /// Returns false when the card lacks either current or maximum hit points; otherwise true
        /// only when the two are exactly equal.
        /// </summary>
        protected bool IsAtMaximumHitPoints(string characterIdentifier)
        {
            Card card = FindCard(characterIdentifier);
            if(card.HitPoints.HasValue)
            {
                if (card.MaximumHitPoints.HasValue)
                {
                    return card.HitPoints.Value == card.MaximumHitPoints.Value;
                }
            }
            return false;
        }

        protected bool HasFlippedThisGame(string characterIdentifier)
        {
            return Journal.WasCardFlippedThisGame(GameController.FindCardController(characterIdentifier).Card);
        }

        /// <summary>
        /// Counts destroy entries for the card across the whole game; when byWhichCardIdentifier is
        /// given, entries with no source card are excluded along with those from other sources.
        /// </summary>
        protected bool HasBeenDestroyedThisGame(string cardIdentifier, string byWhichCardIdentifier = null)
        {
            IEnumerable<DestroyCardJournalEntry> entries = Journal.DestroyCardEntries().Where(d => d.Card.Identifier == cardIdentifier);
            if (byWhichCardIdentifier != null)
            {
                entries = entries.Where(d => d.CardSource != null && d.CardSource.Identifier == byWhichCardIdentifier);
            }
            return entries.Count() > 0;
        }

        /// <summary>
        /// Counts draw entries for the hero across the game, one per journal entry rather than per
        /// card drawn.
        /// </summary>
        protected int FindNumberOfTimesHeroDrewCardsThisGame(string heroIdentifier)
        {
            return Journal.DrawCardEntries().Where(e => e.Hero.Identifier == heroIdentifier).Count();
        }

        protected int FindNumberOfTimesCardWasPlayedThisGame(string cardIdentifier)
        {
            return Journal.PlayCardEntries().Where(e => e.CardPlayed.Identifier == cardIdentifier).Count();
        }

        /// <summary>
        /// Returns one Card per matching play entry, so a card played twice appears twice.
        /// </summary>
        protected IEnumerable<Card> FindCardsPlayedThisGame(Func<Card, bool> cardCriteria)
        {
            return Journal.PlayCardEntries().Where(e => cardCriteria(e.CardPlayed)).Select(e => e.CardPlayed);
        }

        /// <summary>
        /// Converts the hero's index in AllHeroes to a 1-based position; index 0 gives position 1.
        /// </summary>
        protected int FindHeroPosition(string turnTakerIdentifier)
        {
            return GameController.AllHeroes.IndexOf(GameController.FindTurnTakerController(turnTakerIdentifier).ToHero().HeroTurnTaker).Value + 1;
        }

        protected IEnumerable<HeroTurnTakerController> FindHeroTurnTakerControllers()
        {
            return GameController.FindHeroTurnTakerControllers();
        }

        protected bool HasPromoCardBeenUnlocked(string promoIdentifier)
        {
            return GameController.HasPromoCardAlreadyBeenUnlocked(promoIdentifier);
        }
    }
}
