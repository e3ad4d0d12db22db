using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    //The Journal keeps track of all Journal Entries. When enabled by turning its Recording
    //property to true, all subsequent JournalEntrys will be recorded in the Journal. Once the Journal
    //has stopped recording, it is possible to search for a given Journal Entry by using one of
    //its guided access methods, such as returning all MoveCardJournalEntries that have
    //moved a certain Card to a certain location.
    //In places where Most Recent-type logic must reference a context
    //(e.g. Ra, only with Hostile Environment) or where a particular Card has been
    //played or not played, it is usually best to query the Journal and use the results of
    //its queries as the basis for decisions
    [System.Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class Journal
    {
        /// <summary>
        /// Entries are only ever appended, in recording order. Their positions serve as the
        /// chronological order for GetEntryIndex and the Since filters.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private List<JournalEntry> _entries = new List<JournalEntry>();

        //Set the Game on initialization.
        public Journal(Game game)
        {
            Game = game;
            // Nothing is stored until a caller sets Recording to true.
            Recording = false;
        }

        //Gets the List of all Journal Entries. See: #AllJournalEntries
        public IEnumerable<JournalEntry> Entries
        {
            get
            {
                return _entries;
            }
        }

        //The Game that the Journal belongs to.
        [Obfuscation(Exclude = true)]
        public Game Game
        {
            get;
            private set;
        }

        //If true, the Journal is currently recording all events which occur.
        [Obfuscation(Exclude = true)]
        public bool Recording
        {
            get;
            set;
        }

        //Return all JournalEntries in the game of type T. Note that if the Journal
        //is not recording new events, this will return all Journal Entries up to the last
        //point at which it was recording, rather than up to the current event.
        public IEnumerable<T> AllJournalEntries<T>() where T : JournalEntry
        {
            // This warns on every call while not recording, including the calls made by the query
            // helpers below, and still returns results. Results are deferred over the live list,
            // so recording an entry while one is being enumerated makes List enumeration throw
            // InvalidOperationException.
            if (!this.Recording)
            {
                Log.Warning("The Journal is not recording, and may not return all results.");
            }
            // The type filter keeps recording order, so LastOrDefault on any query yields the most
            // recent match.
            return Entries.Where(e => e is T).Cast<T>();
        }

        //Get the DealDamageJournalEntries that have dealt damage from sourceCard
        //to targetCard since (but not including) the last turn by turnTaker.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesFromTargetToTargetSinceLastTurn(Card sourceCard, Card targetCard, TurnTaker turnTaker)
        {
            // Source and target are matched with TargetEqualityComparer rather than by reference.
            // Entries with no source card, such as damage recorded from a TurnTaker, never match.
            return QueryJournalEntries<DealDamageJournalEntry>(
                e => e.SourceCard != null && e.TargetCard != null &&
                TargetEqualityComparer.AreCardsTheSameTarget(e.SourceCard, sourceCard) &&
                TargetEqualityComparer.AreCardsTheSameTarget(e.TargetCard, targetCard)).Where(SinceLastTurn<DealDamageJournalEntry>(turnTaker));
        }

        //Get the DealDamageJournalEntries that have dealt damage from sourceCard
        //to targetCard this turn.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesFromCardToCardThisTurn(Card sourceCard, Card targetCard)
        {
            // Cards are compared with plain ==. Entries recorded with a TurnTaker source have a
            // null SourceCard and are excluded.
            return QueryJournalEntries<DealDamageJournalEntry>(
                e => e.SourceCard != null && e.TargetCard != null &&
                e.SourceCard == sourceCard && e.TargetCard == targetCard
                ).Where(ThisTurn<DealDamageJournalEntry>());
        }

        //Get the DealDamageJournalEntries that have occurred this round (starting at the
        //first turn and counting forwards).
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesThisRound()
        {
            // Game.Round is read when the result is enumerated.
            return AllJournalEntries<DealDamageJournalEntry>().Where(e => e.Round == Game.Round);
        }

        //Get the DealDamageJournalEntries that have occurred this round but only since the
        //Card with the given card.SkinnedInstanceId was played. If a Card with the given
        //card.SkinnedInstanceId was not played this round, returns an empty Enumerable.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesThisRoundSinceCardWasPlayed(Card card)
        {
            return DealDamageEntriesThisRound().Where(SinceCardWasPlayed<DealDamageJournalEntry>(card));

        }

        //Get the DealDamageJournalEntries that have occurred this turn but only since the
        //Card with the given card.SkinnedInstanceId was played. If a Card with the given
        //card.SkinnedInstanceId was not played this round, returns an empty Enumerable.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesThisTurnSinceCardWasPlayed(Card card)
        {
            return DealDamageEntriesThisTurn().Where(SinceCardWasPlayed<DealDamageJournalEntry>(card));
        }

        //Get the DealDamageJournalEntries that have occured this turn (from the first turn).
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesThisTurn()
        {
            return AllJournalEntries<DealDamageJournalEntry>().Where(ThisTurn<DealDamageJournalEntry>());
        }

        //Get the GainHPJournalEntries that have occurred this turn (from the first turn).
        public IEnumerable<GainHPJournalEntry> GainHPEntriesThisTurn()
        {
            return AllJournalEntries<GainHPJournalEntry>().Where(ThisTurn<GainHPJournalEntry>());
        }

        //Get the DealDamageJournalEntries that have occurred since the game started.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntries()
        {
            return AllJournalEntries<DealDamageJournalEntry>();
        }

        //Get the DealDamageJournalEntries that have damaged targetCard since
        //the last turn taken by turnTaker.
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesToTargetSinceLastTurn(Card targetCard, TurnTaker turnTaker)
        {
            return QueryJournalEntries<DealDamageJournalEntry>(e => e.TargetCard.Equals(targetCard)).Where(SinceLastTurn<DealDamageJournalEntry>(turnTaker));
        }

        //Return the index at which the given entry lies in the list of ALL
        //Entries. Return null if the entry is not present in the list of all entries.
        //Can be used to perform comparison checks on whether one log entry occurred
        //before or after another, when those entries are of different types.
        //Will return null if JournalEntry was recorded while the Journal was not
        //Recording, or if the JournalEntry predates the enabling of the Journal's
        //Recording on this game.
        public int? GetEntryIndex(JournalEntry entry)
        {
            // Contains and IndexOf each scan linearly and compare using the entry's Equals.
            if (_entries.Contains(entry))
            {
                return _entries.IndexOf(entry);
            }
            return null;
        }

        //Return the most recent DealDamageJournalEntry (based on index) which matches
        //the given criteria.
        public DealDamageJournalEntry MostRecentDealDamageEntry(Func<DealDamageJournalEntry, bool> criteria)
        {
            // Entries are in recording order, so the last match is the most recent one. The result
            // is null when nothing matches.
            return this.QueryJournalEntries<DealDamageJournalEntry>(criteria).LastOrDefault();
        }

        //Return the most recent DestroyCardJournalEntry (based on index) which matches
        //the given criteria.
        public DestroyCardJournalEntry MostRecentDestroyCardEntry(Func<DestroyCardJournalEntry, bool> criteria)
        {
            return this.QueryJournalEntries<DestroyCardJournalEntry>(criteria).LastOrDefault();
        }

        public FlipCardJournalEntry MostRecentFlipCardEntry(Func<FlipCardJournalEntry, bool> criteria)
        {
            return this.QueryJournalEntries<FlipCardJournalEntry>(criteria).LastOrDefault();
        }

        public IEnumerable<FlipCardJournalEntry> FlipCardEntries()
        {
            return this.QueryJournalEntries<FlipCardJournalEntry>(
                e => true);
        }

        //Return true if the most recent DealDamageJournalEntry matches the given criteria.
        public bool DoesMostRecentDealDamageEntryMatchCriteria(Func<DealDamageJournalEntry, bool> criteria)
        {
            // The criteria are tested only against the single latest damage entry; no search is
            // made. With no damage entries recorded, criteria receives null and must handle a null
            // argument.
            return criteria.Invoke(MostRecentDealDamageEntry(c => true));
        }

        //Return all MoveCardJournalEntries that have occurred this turn.
        public IEnumerable<MoveCardJournalEntry> MoveCardEntriesThisTurn()
        {
            return this.QueryJournalEntries<MoveCardJournalEntry>(
                e => true
                ).Where(ThisTurn<MoveCardJournalEntry>());
        }

        //Return all of the MoveCardJournalEntries recorded by the Journal.
        public IEnumerable<MoveCardJournalEntry> MoveCardEntries()
        {
            return this.QueryJournalEntries<MoveCardJournalEntry>(
                e => true
                );
        }

        //Return all of the MoveCardJournalEntries recorded by the Journal that occurred when discarding a card.
        public IEnumerable<MoveCardJournalEntry> DiscardCardEntries()
        {
            // Discards are identified by the isDiscard flag given at record time, not by the
            // destination.
            return MoveCardEntries().Where(e => e.IsDiscard);
        }

        //Return all of the BulkMoveCardsJournalEntries that have occurred this turn.
        public IEnumerable<BulkMoveCardsJournalEntry> BulkMoveCardsEntriesThisTurn()
        {
            return this.QueryJournalEntries<BulkMoveCardsJournalEntry>(
                e => true
                ).Where(ThisTurn<BulkMoveCardsJournalEntry>());
        }

        public IEnumerable<SwitchCardJournalEntry> SwitchCardEntriesThisTurn()
        {
            return SwitchCardEntries().Where(ThisTurn<SwitchCardJournalEntry>());
        }

        public IEnumerable<SwitchCardJournalEntry> SwitchCardEntries()
        {
            return QueryJournalEntries<SwitchCardJournalEntry>(
                e => true
            );
        }

        //Return all of the DestroyCardJournalEntries that have occurred this turn.
        public IEnumerable<DestroyCardJournalEntry> DestroyCardEntriesThisTurn()
        {
            return DestroyCardEntries().Where(ThisTurn<DestroyCardJournalEntry>());
        }

        //Return all of the DestroyCardJournalEntries that have occurred this round.
        public IEnumerable<DestroyCardJournalEntry> DestroyCardEntriesThisRound()
        {
            return DestroyCardEntries().Where(e => e.Round == Game.Round);
        }

        //Return all of the DestroyCardJournalEntries that have been recorded (at any point in the Game).
        public IEnumerable<DestroyCardJournalEntry> DestroyCardEntries()
        {
            return this.QueryJournalEntries<DestroyCardJournalEntry>(
                e => true
            );
        }

        //Return all of the DrawCardJournalEntries that have been recorded (at any point in the Game).
        public IEnumerable<DrawCardJournalEntry> DrawCardEntries()
        {
            return this.QueryJournalEntries<DrawCardJournalEntry>(
                e => true
                );
        }

        //Return all of the MoveCardJournalEntries recorded by the Journal that occurred when discarding a card this turn.
        public IEnumerable<MoveCardJournalEntry> DiscardCardEntriesThisTurn()
        {
            return DiscardCardEntries().Where(ThisTurn<MoveCardJournalEntry>());
        }

        public int NumberOfMinionCardsPlayedThisTurn()
        {
            // This counts play entries, so a minion played twice this turn counts twice.
            return PlayCardEntriesThisTurn().Count(p => p.CardPlayed.IsMinion);
        }

        //Return all of the PlayCardJournalEntries that have been recorded (at any point in the Game).
        public IEnumerable<PlayCardJournalEntry> PlayCardEntries()
        {
            return this.AllJournalEntries<PlayCardJournalEntry>();
        }

        //Return all of the UsePowerJournalEntries that have been recorded (at any point in the Game).
        public IEnumerable<UsePowerJournalEntry> UsePowerEntries()
        {
            return this.AllJournalEntries<UsePowerJournalEntry>();
        }

        //Return all of the PlayCardJournalEntries that have occurred this turn.
        public IEnumerable<PlayCardJournalEntry> PlayCardEntriesThisTurn()
        {
            return AllJournalEntries<PlayCardJournalEntry>().Where(ThisTurn<PlayCardJournalEntry>());
        }

        public IEnumerable<PhaseChangeJournalEntry> PhaseChangeEntries()
        {
            return this.AllJournalEntries<PhaseChangeJournalEntry>();
        }

        public IEnumerable<PhaseChangeJournalEntry> PhaseChangeEntriesThisTurn()
        {
            return this.AllJournalEntries<PhaseChangeJournalEntry>().Where(ThisTurn<PhaseChangeJournalEntry>());
        }

        //Return all JournalEntries of type T that match the given criteria.
        public IEnumerable<T> QueryJournalEntries<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            return this.Entries.Where(e => e is T).Cast<T>().Where(criteria);
        }

        public void RecordChangeMaximumHP(Card targetCard, int amount, bool alsoSetHP)
        {
            ChangeMaximumHPJournalEntry entry = new ChangeMaximumHPJournalEntry(this, targetCard, amount, alsoSetHP);
            RecordEntry(entry);
        }

        public void RecordDecisionAnswer(string decisionIdentifier, HeroTurnTaker decisionMaker, int? answerIndex, bool skipped, bool autoDecided, TurnTaker selectedTurnTaker, Card selectedCard, Card cardSource)
        {
            DecisionAnswerJournalEntry entry = new DecisionAnswerJournalEntry(this, decisionIdentifier, decisionMaker, answerIndex, skipped, autoDecided, selectedTurnTaker, selectedCard, cardSource);
            RecordEntry(entry);
        }

        //Record occurrence of a new DealDamageJournalEntry into the Journal.
        public DealDamageJournalEntry RecordDealDamage(Card sourceCard, Card targetCard, int amount, DamageType damageType, Card cardThatCausedDamageToOccur, int numberOfTimesRedirected)
        {
            DealDamageJournalEntry entry = new DealDamageJournalEntry(this, sourceCard, targetCard, amount, damageType, cardThatCausedDamageToOccur, numberOfTimesRedirected, null);
            RecordEntry(entry);
            return entry;    
        }

        public DealDamageJournalEntry RecordDealDamage(TurnTaker sourceTurnTaker, Card targetCard, int amount, DamageType damageType, Card cardThatCausedDamageToOccur, int numberOfTimesRedirected)
        {
            // The source card is stored as null and the turn taker is kept instead, so queries
            // that match on SourceCard skip these entries.
            DealDamageJournalEntry entry = new DealDamageJournalEntry(this, null, targetCard, amount, damageType, cardThatCausedDamageToOccur, numberOfTimesRedirected, sourceTurnTaker);
            RecordEntry(entry);
            return entry;
        }

        //Record occurrance of a new Increase Damage event.
        public IncreaseDamageJournalEntry RecordIncreaseDamage(Card sourceCard, Card targetCard, int amountOfDamageIncreased, Card cardSource)
        {
            IncreaseDamageJournalEntry entry = new IncreaseDamageJournalEntry(this, sourceCard, targetCard, amountOfDamageIncreased, cardSource);
            RecordEntry(entry);
            return entry;
        }

        //Record occurance of a new Reduce Damage event.
        public ReduceDamageJournalEntry RecordReduceDamage(Card sourceCard, Card targetCard, int amountOfDamageReduced, Card cardSource)
        {
            ReduceDamageJournalEntry entry = new ReduceDamageJournalEntry(this, sourceCard, targetCard, amountOfDamageReduced, cardSource);
            RecordEntry(entry);
            return entry;
        }

        //Record occurance of a new Redirect Damage event.
        public RedirectDamageJournalEntry RecordRedirectDamage(Card fromTarget, Card toTarget, int amountRedirected, Card cardSource)
        {
            RedirectDamageJournalEntry entry = new RedirectDamageJournalEntry(this, fromTarget, toTarget, amountRedirected, cardSource);
            RecordEntry(entry); 
            return entry;
        }

        //Record occurance of a new Immune To Damage event.
        public ImmuneToDamageJournalEntry RecordImmuneToDamage(Card fromTarget, Card toTarget, int amountPrevented, Card cardSource)
        {
            ImmuneToDamageJournalEntry entry = new ImmuneToDamageJournalEntry(this, fromTarget, toTarget, amountPrevented, cardSource);
            RecordEntry(entry);
            return entry;
        }

        //Record the occurrence of a new DrawCardJournalEntry.
        public void RecordDrawCard(HeroTurnTaker hero, Card card, bool shuffledTrashIntoDeck, Card cardSource)
        {
            DrawCardJournalEntry entry = new DrawCardJournalEntry(this, hero, card, shuffledTrashIntoDeck, cardSource);
            RecordEntry(entry);
        }

        //Record the occurance of a new FlipCardJournalEntry.
        public void RecordFlipCard(Card card, Card cardSource)
        {
            FlipCardJournalEntry entry = new FlipCardJournalEntry(this, card, cardSource);
            RecordEntry(entry);
        }

        //Record the occurance of a new Gain HP event.
        public void RecordGainHP(Card sourceCard, Card targetCard, int amount, int hpAfterGain)
        {
            GainHPJournalEntry entry = new GainHPJournalEntry(this, sourceCard, targetCard, amount, hpAfterGain);
            RecordEntry(entry);
        }

        //Record the occurrance of a new SetHP event.
        public void RecordSetHP(Card targetCard, int amount, Card cardSource)
        {
            SetHPJournalEntry entry = new SetHPJournalEntry(this, targetCard, amount, cardSource);
            RecordEntry(entry);
        }

        //Record a new GameStateJournalEntry occurance against the game state.
        public void RecordGameState()
        {
            GameStateJournalEntry entry = new GameStateJournalEntry(this);
            RecordEntry(entry);
        }

        //Record a new MoveCardJournalEntry occurance against the Card.
        public void RecordMoveCard(Card cardSource, Card card, Location fromLocation, Location toLocation, bool toBottom, TurnTaker responsibleTurnTaker, bool isDiscard, int? cardSourcePlayIndex)
        {
            MoveCardJournalEntry entry = new MoveCardJournalEntry(this, cardSource, card, fromLocation, toLocation, toBottom, responsibleTurnTaker, isDiscard, cardSourcePlayIndex);
            RecordEntry(entry);
        }

        //Record a new switch card journal entry.
        public void RecordSwitchCard(Card cardSource, Card cardA, Card cardB)
        {
            SwitchCardJournalEntry entry = new SwitchCardJournalEntry(this, cardSource, cardA, cardB);
            RecordEntry(entry);
        }

        //Record the occurance of a new DestroyCardJournalEntry.
        public void RecordDestroyCard(Card cardSource, Card card, Location originalLocation, Location postDestroyLocation, bool wasTargetWhenDestroyed, DealDamageJournalEntry dealDamageEntry, Card responsibleCard)
        {
            DestroyCardJournalEntry entry = new DestroyCardJournalEntry(this, cardSource, card, originalLocation, postDestroyLocation, wasTargetWhenDestroyed, dealDamageEntry, responsibleCard);
            RecordEntry(entry);
        }

        //Record a new PlayCardJournalEntry occurance against the Card.
        public void RecordPlayCard(Card card, TurnTaker responsibleTurnTaker, bool isInitialCard, bool isPutIntoPlay, Card cardSource)
        {
            PlayCardJournalEntry entry = new PlayCardJournalEntry(this, card, responsibleTurnTaker, isInitialCard, isPutIntoPlay, cardSource);
            RecordEntry(entry);
        }

        public void RecordUseIncapacitatedAbility(Card cardWithAbility, int abilityIndex)
        {
            UseIncapacitatedAbilityJournalEntry entry = new UseIncapacitatedAbilityJournalEntry(this, cardWithAbility, abilityIndex);
            RecordEntry(entry);
        }

        //Record a new UsePowerJournalEntry occurance against the Card.
        public void RecordUsePower(Card cardWithPower, int powerIndex, int numberOfUses, Card cardSource, HeroTurnTaker powerUser, bool isContributionFromCardSource, int? cardWithPowerPlayIndex, int? cardSourcePlayIndex, Card cardThatAllowedPowerToBeUsed)
        {
            UsePowerJournalEntry entry = new UsePowerJournalEntry(this, cardWithPower, powerIndex, numberOfUses, cardSource, powerUser, isContributionFromCardSource, cardWithPowerPlayIndex, cardSourcePlayIndex, cardThatAllowedPowerToBeUsed);
            RecordEntry(entry);
        }

        public void RecordActivateAbility(Card cardWithAbility, string abilityKey, int abilityIndex, TurnTaker activatingTurnTaker, Card cardSource)
        {
            ActivateAbilityJournalEntry entry = new ActivateAbilityJournalEntry(this, cardWithAbility, abilityKey, abilityIndex, activatingTurnTaker, cardSource);
            RecordEntry(entry);
        }

        /// <summary>
        /// Each overload fills one value slot and passes null for the others, so a later read of a
        /// different slot returns null.
        /// </summary>
        public void RecordCardProperties(Card card, string key, bool? boolValue = null)
        {
            CardPropertiesJournalEntry entry = new CardPropertiesJournalEntry(this, card, key, boolValue, null, null, null, null);
            RecordEntry(entry);
        }

        public void RecordCardProperties(Card card, string key, int? intValue = null)
        {
            CardPropertiesJournalEntry entry = new CardPropertiesJournalEntry(this, card, key, null, null, null, null, intValue);
            RecordEntry(entry);
        }

        public void RecordCardProperties(Card card, string key, IEnumerable<string> list)
        {
            CardPropertiesJournalEntry entry = new CardPropertiesJournalEntry(this, card, key, null, null, null, list, null);
            RecordEntry(entry);
        }

        public void RecordCardProperties(Card card, string key, Card otherCard)
        {
            CardPropertiesJournalEntry entry = new CardPropertiesJournalEntry(this, card, key, null, otherCard, null, null, null);
            RecordEntry(entry);
        }

        public void RecordCardProperties(Card card, string key, TurnTaker tt)
        {
            CardPropertiesJournalEntry entry = new CardPropertiesJournalEntry(this, card, key, null, null, tt, null, null);
            RecordEntry(entry);
        }

        public void RecordPhaseChange(TurnPhase fromPhase, TurnPhase toPhase, int turnPhaseIndex)
        {
            PhaseChangeJournalEntry entry = new PhaseChangeJournalEntry(this, fromPhase, toPhase, turnPhaseIndex);
            RecordEntry(entry);
        }

        public void RecordCardEntersPlay(Card cardSource, Card card)
        {
            CardEntersPlayJournalEntry entry = new CardEntersPlayJournalEntry(this, cardSource, card);
            RecordEntry(entry);
        }

        public void RecordTargetEntersPlay(Card cardSource, Card target)
        {
            TargetEntersPlayJournalEntry entry = new TargetEntersPlayJournalEntry(this, cardSource, target);
            RecordEntry(entry);
        }

        public void RecordTargetLeavesPlay(Card cardSource, Card target)
        {
            TargetLeavesPlayJournalEntry entry = new TargetLeavesPlayJournalEntry(this, cardSource, target);
            RecordEntry(entry);
        }

        /*
        FOLLOWING METHODS ALL QUERY RELATING TO Card Properties Entries, Unless Indicated Otherwise
        */

        public bool? GetCardPropertiesBoolean(Card card, string key)
        {
            // Only the newest entry for this card and key counts, whichever overload wrote it. If
            // another overload wrote last, this field was passed null there, even if an older
            // entry held a boolean. Null also means the key was never recorded for the card.
            CardPropertiesJournalEntry entry = AllJournalEntries<CardPropertiesJournalEntry>().Where(
                c => c.Card == card && c.Key == key
                ).LastOrDefault();
            if (entry != null)
            {
                return entry.BoolValue;
            }
            return null;
        }

        public int? GetCardPropertiesInteger(Card card, string key)
        {
            // Same newest-entry rule as GetCardPropertiesBoolean, applied to IntValue.
            CardPropertiesJournalEntry entry = AllJournalEntries<CardPropertiesJournalEntry>().Where(
                c => c.Card == card && c.Key == key
                ).LastOrDefault();
            if (entry != null)
            {
                return entry.IntValue;
            }
            return null;
        }

        public Card GetCardPropertiesCard(Card card, string key)
        {
            // Same newest-entry rule as GetCardPropertiesBoolean, applied to OtherCard.
            CardPropertiesJournalEntry entry = AllJournalEntries<CardPropertiesJournalEntry>().Where(
                c => c.Card == card && c.Key == key
                ).LastOrDefault();
            if (entry != null)
            {
                return entry.OtherCard;
            }
            return null;
        }

        public TurnTaker GetCardPropertiesTurnTaker(Card card, string key)
        {
            // Same newest-entry rule as GetCardPropertiesBoolean, applied to TurnTaker.
            CardPropertiesJournalEntry entry = AllJournalEntries<CardPropertiesJournalEntry>().Where(
                c => c.Card == card && c.Key == key
                ).LastOrDefault();
            if (entry != null)
            {
                return entry.TurnTaker;
            }
            return null;
        }

        public IEnumerable<string> GetCardPropertiesStringList(Card card, string key)
        {
            // Same newest-entry rule as GetCardPropertiesBoolean, applied to StringList.
            CardPropertiesJournalEntry entry = AllJournalEntries<CardPropertiesJournalEntry>().Where(
                c => c.Card == card && c.Key == key
                ).LastOrDefault();
            if (entry != null)
            {
                return entry.StringList;
            }
            return null;
        }

        public IEnumerable<UsePowerJournalEntry> UsePowerEntriesThisTurn()
        {
            return AllJournalEntries<UsePowerJournalEntry>().Where(ThisTurn<UsePowerJournalEntry>());
        }

        public IEnumerable<DrawCardJournalEntry> DrawCardEntriesThisTurn()
        {
            return AllJournalEntries<DrawCardJournalEntry>().Where(ThisTurn<DrawCardJournalEntry>());
        }

        public IEnumerable<CardPropertiesJournalEntry> CardPropertiesEntriesThisTurn(Card card)
        {
            return AllJournalEntries<CardPropertiesJournalEntry>().Where(c => c.Card == card).Where(ThisTurn<CardPropertiesJournalEntry>());
        }

        public IEnumerable<CardPropertiesJournalEntry> CardPropertiesEntriesThisTurn(Func<CardPropertiesJournalEntry, bool> cardPropertiesCriteria)
        {
            return AllJournalEntries<CardPropertiesJournalEntry>().Where(cardPropertiesCriteria).Where(ThisTurn<CardPropertiesJournalEntry>());
        }

        public IEnumerable<CardPropertiesJournalEntry> CardPropertiesEntries(Func<CardPropertiesJournalEntry, bool> cardPropertiesCriteria)
        {
            return AllJournalEntries<CardPropertiesJournalEntry>().Where(cardPropertiesCriteria);
        }

        public IEnumerable<DecisionAnswerJournalEntry> DecisionAnswerEntries(Func<DecisionAnswerJournalEntry, bool> criteria)
        {
            return AllJournalEntries<DecisionAnswerJournalEntry>().Where(criteria);
        }

        public IEnumerable<CardPropertiesJournalEntry> CardPropertiesEntriesThisRound(Func<CardPropertiesJournalEntry, bool> cardPropertiesCriteria)
        {
            return AllJournalEntries<CardPropertiesJournalEntry>().Where(cardPropertiesCriteria).Where(e => e.Round == Game.Round);
        }

        public IEnumerable<IncreaseDamageJournalEntry> IncreaseDamageEntries(Func<IncreaseDamageJournalEntry, bool> criteria)
        {
            return AllJournalEntries<IncreaseDamageJournalEntry>().Where(criteria);
        }

        public IEnumerable<ReduceDamageJournalEntry> ReduceDamageEntries(Func<ReduceDamageJournalEntry, bool> criteria)
        {
            return AllJournalEntries<ReduceDamageJournalEntry>().Where(criteria);
        }

        public IEnumerable<RedirectDamageJournalEntry> RedirectDamageEntries(Func<RedirectDamageJournalEntry, bool> criteria)
        {
            return AllJournalEntries<RedirectDamageJournalEntry>().Where(criteria);
        }

        public IEnumerable<ImmuneToDamageJournalEntry> ImmuneToDamageEntries(Func<ImmuneToDamageJournalEntry, bool> criteria)
        {
            return AllJournalEntries<ImmuneToDamageJournalEntry>().Where(criteria);
        }

        public bool WasCardFlippedThisGame(Card card)
        {
            // This is true for any recorded flip of the card, so an even number of flips still
            // counts.
            return AllJournalEntries<FlipCardJournalEntry>().Any(e => e.Card == card);
        }

        public bool WasCardFlippedThisTurn(Card card)
        {
            // Each flip entry of the card is checked against the turn that is current at
            // enumeration.
            return AllJournalEntries<FlipCardJournalEntry>().Where(e => e.Card == card).Any(ThisTurn<FlipCardJournalEntry>());
        }

        public IEnumerable<GainHPJournalEntry> GainHPEntries()
        {
            return this.AllJournalEntries<GainHPJournalEntry>();
        }

        public IEnumerable<SetHPJournalEntry> SetHPEntries()
        {
            return this.AllJournalEntries<SetHPJournalEntry>();
        }

        private void RecordEntry(JournalEntry entry)
        {
            // An entry built while not recording is dropped without notice. Record methods that
            // return their entry still return it, but GetEntryIndex gives null for it and the
            // Since filters never match it.
            if (Recording)
            {
                _entries.Add(entry);
            }
        }

        public IEnumerable<CardEntersPlayJournalEntry> CardEntersPlayEntriesThisTurn()
        {
            return CardEntersPlayEntries().Where(ThisTurn<CardEntersPlayJournalEntry>());
        }

        public IEnumerable<CardEntersPlayJournalEntry> CardEntersPlayEntriesThisRound()
        {
            return CardEntersPlayEntries().Where(e => e.Round == Game.Round);
        }

        public IEnumerable<CardEntersPlayJournalEntry> CardEntersPlayEntries()
        {
            return this.QueryJournalEntries<CardEntersPlayJournalEntry>(e => true);
        }

        public IEnumerable<TargetJournalEntry> TargetEntersOrLeavesEntriesThisTurn()
        {
            return TargetEntersOrLeavesEntries().Where(ThisTurn<TargetJournalEntry>());
        }

        public IEnumerable<TargetJournalEntry> TargetEntersOrLeavesEntriesThisRound()
        {
            return TargetEntersOrLeavesEntries().Where(e => e.Round == Game.Round);
        }

        public IEnumerable<TargetJournalEntry> TargetEntersOrLeavesEntries()
        {
            // Other TargetJournalEntry subtypes are excluded; only enter and leave entries are
            // kept.
            return this.QueryJournalEntries<TargetJournalEntry>(e => (e is TargetEntersPlayJournalEntry || e is TargetLeavesPlayJournalEntry));
        }

        public IEnumerable<TargetEntersPlayJournalEntry> TargetEntersPlayEntriesThisTurn()
        {
            return TargetEntersPlayEntries().Where(ThisTurn<TargetEntersPlayJournalEntry>());
        }

        public IEnumerable<TargetEntersPlayJournalEntry> TargetEntersPlayEntriesThisRound()
        {
            return TargetEntersPlayEntries().Where(e => e.Round == Game.Round);
        }

        public IEnumerable<TargetEntersPlayJournalEntry> TargetEntersPlayEntries()
        {
            return this.QueryJournalEntries<TargetEntersPlayJournalEntry>(e => true);
        }

        public IEnumerable<TargetLeavesPlayJournalEntry> TargetLeavesPlayEntriesThisTurn()
        {
            return TargetLeavesPlayEntries().Where(ThisTurn<TargetLeavesPlayJournalEntry>());
        }

        public IEnumerable<TargetLeavesPlayJournalEntry> TargetLeavesPlayEntriesThisRound()
        {
            return TargetLeavesPlayEntries().Where(e => e.Round == Game.Round);
        }

        public IEnumerable<TargetLeavesPlayJournalEntry> TargetLeavesPlayEntries()
        {
            return this.QueryJournalEntries<TargetLeavesPlayJournalEntry>(e => true);
        }

        public IEnumerable<MoveCardJournalEntry> CardLeavesPlayEntriesThisTurn()
        {
            return CardLeavesPlayEntries().Where(ThisTurn<MoveCardJournalEntry>());
        }

        public IEnumerable<MoveCardJournalEntry> CardLeavesPlayEntriesThisRound()
        {
            return CardLeavesPlayEntries().Where(e => e.Round == Game.Round);
        }

        public IEnumerable<MoveCardJournalEntry> CardLeavesPlayEntries()
        {
            // Leaving play means a move from an in-play location to one not in play. Every move
            // entry must have both locations set for this test.
            return this.QueryJournalEntries<MoveCardJournalEntry>(e => !e.ToLocation.IsInPlay && e.FromLocation.IsInPlay);
        }

        public IEnumerable<ActivateAbilityJournalEntry> ActivateAbilityEntries()
        {
            return this.AllJournalEntries<ActivateAbilityJournalEntry>();
        }

        /*
        GUIDED ACCESS METHODS
        Defines commonly-used and long-form queries into the JournalEntries.
        */

        public Func<T, bool> SinceLastTurn<T>(TurnTaker turnTaker) where T : JournalEntry
        {
            int? turnTakerIndex = Game.TurnTakers.IndexOf(turnTaker);
            // A turn taker not found in Game.TurnTakers gets a filter that matches nothing.
            if (turnTakerIndex == null)
            {
                return e => false;
            }

            // The filter matches entries after the given turn taker's slot in turn order, counting
            // back to its most recent turn. Example: four turn takers at indexes 0 to 3, turnTaker
            // at index 1, game in round 5. If index 3 is active, only round 5 entries by indexes 2
            // and 3 match. If index 0 or 1 is active, round 4 entries by indexes 2 and 3 match,
            // plus round 5 entries by indexes 0 and 1.
            return delegate(T e)
            {
                // An entry recorded with no TurnPhase is treated as belonging to the turn taker at
                // index 0.
                int eTurnTakerIndex = 0;
                if (e.TurnPhase != null)
                {
                    eTurnTakerIndex = Game.TurnTakers.IndexOf(e.TurnPhase.TurnTaker) ?? 0;
                }
                // With no active phase, the turn taker at index 0 is treated as active.
                int activeTurnTaker = 0;
                if (Game.ActiveTurnPhase != null)
                {
                    activeTurnTaker = Game.TurnTakers.IndexOf(Game.ActiveTurnPhase.TurnTaker) ?? 0;
                }

                int eRound = e.Round;
                int gameRound = this.Game.Round;

                //Account for first round
                if (activeTurnTaker > turnTakerIndex)
                {
                    if (eRound == gameRound)
                    {
                        if (eTurnTakerIndex <= turnTakerIndex)
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Entries from the previous round after the turn taker's slot fall through to
                // true. Entries from this round match only up to and including its slot, which
                // covers its own turn while it is active. Any older entry is rejected.
                if (eRound == gameRound - 1 && eTurnTakerIndex > turnTakerIndex)
                {
                }
                else
                {
                    if (eRound == gameRound)
                    {
                        if (eTurnTakerIndex > turnTakerIndex)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            };
        }

        public Func<T, bool> SinceCardWasPlayed<T>(Card card) where T : JournalEntry
        {
            // The last play is looked up once, when the filter is built. A later replay of the
            // card does not move the cutoff of a filter that already exists.
            PlayCardJournalEntry lastPlayEntry = this.QueryJournalEntries<PlayCardJournalEntry>(e => e.CardPlayed == card).LastOrDefault();
            // A played card whose Owner is null is handled as if it was never played, and the
            // filter matches nothing.
            if (lastPlayEntry != null && lastPlayEntry.CardPlayed.Owner != null)
            {
                return delegate(T e)
                {
                    // GetEntryIndex scans the list for each call, so running this filter over a
                    // whole query costs time quadratic in the journal size.
                    int? eIndex = this.GetEntryIndex(e);
                    int? lastPlayEntryIndex = this.GetEntryIndex(lastPlayEntry);
                    
                    // A lifted comparison with a null side is false, so this rejects only entries
                    // at or before the play. The next line then rejects entries that were never
                    // recorded. Example: with the play at index 10, an entry at 12 matches and an
                    // entry at 10 does not.
                    if (eIndex <= lastPlayEntryIndex)
                    {
                        return false;
                    }

                    return eIndex != null && lastPlayEntryIndex != null;
                };
            }
            else
            {
                Log.Warning("No last play entry for " + card.Title + ".");
                return delegate (T e)
                {
                    return false;
                };
            }
        }

        public Func<T, bool> SinceCardWasMoved<T>(Card card, Func<MoveCardJournalEntry, bool> moveCriteria) where T : JournalEntry
        {
            IEnumerable<MoveCardJournalEntry> cardEntries = this.QueryJournalEntries<MoveCardJournalEntry>(e => e.Card == card);
            // Only the card's last move that satisfies moveCriteria sets the cutoff, and it is
            // fixed when the filter is built.
            MoveCardJournalEntry lastMoveEntry = cardEntries.Where(moveCriteria).LastOrDefault();

            if (lastMoveEntry != null && lastMoveEntry.Card.Owner != null)
            {
                return delegate(T e)
                {
                    int? eIndex = this.GetEntryIndex(e);
                    int? lastMoveIndex = this.GetEntryIndex(lastMoveEntry);

                    // Same null rule as in SinceCardWasPlayed: only entries strictly after the
                    // recorded move, with both indexes known, match.
                    if (eIndex <= lastMoveIndex)
                    {
                        return false;
                    }
                    return eIndex != null && lastMoveIndex != null;
                };
            }
            else
            {
                Log.Warning("No last move card entry for " + card.Title + ".");
                return delegate(T e)
                {
                    return false;
                };
            }
        }

        public Func<T, bool> ThisRound<T>() where T : JournalEntry
        {
            // Game.Round is read when the filter runs, not when it is built. A deferred query
            // enumerated later is judged against the round current at that time.
            return delegate(T e)
            {
                return e.Round == Game.Round;
            };
        }

        public Func<T, bool> ThisTurn<T>() where T : JournalEntry
        {
            return delegate(T e)
            {
                // An entry with no TurnPhase defaults to the first turn taker, which requires
                // Game.TurnTakers to be non-empty.
                TurnTaker turnTaker = Game.TurnTakers.ElementAt(0);
                if (e.TurnPhase != null)
                {
                    turnTaker = e.TurnPhase.TurnTaker;
                }

                if (e != null && Game != null && Game.ActiveTurnTaker != null)
                {
                    // From saved model version 2 on, turns are compared by TurnIndex when both the
                    // game and the entry carry one. Otherwise the check falls back to the same
                    // round plus the same turn taker as the active phase.
                    if (Game.SavedModelVersion >= 2)
                    {
                        if (Game.TurnIndex != null)
                        {
                            if (e.TurnIndex != null)
                            {
                                return (e.TurnIndex.Value == Game.TurnIndex.Value);
                            }
                        }
                    }

                    // In the fallback, two turns by one turn taker within the same round cannot be
                    // told apart.
                    return e.Round == Game.Round && turnTaker.Equals(Game.ActiveTurnPhase.TurnTaker);
                }

                return false;
            };
        }
    }
}
