/*
 * Wraps one Card and the TurnTakerController that owns it, and keeps track of the triggers and
 * queued coroutine actions the card registers with the GameController. The Card,
 * TurnTakerController and CharacterCard getters ask GameController for a replacement on every
 * read, while the WithoutReplacements members return the stored objects directly. Triggers go
 * through AddTrigger, which registers them with GameController and also records them in local
 * lists so RemoveAllTriggers can unregister them later. AddCardTriggers runs AddTriggers only
 * while AreTriggersActive is false, and RemoveAllTriggers clears that flag so the next
 * AddCardTriggers call runs AddTriggers again. Destroy and leaves-play actions are queued in
 * dictionaries keyed by BeforeOrAfter and run by the Perform coroutines, which drop each action
 * once it has run; every coroutine either yields to Unity through StartCoroutine or is run to
 * completion with ExhaustCoroutine, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.InteropServices.ComTypes;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;



namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class CardController
    {

		// nb: constructors and setup

		#region CardController
        public CardController(Card card, TurnTakerController turnTakerController)
        {
            // Both the card and its controller must be stored before anything reads Card, because
            // the Card getter reaches GameController through _thisTurnTakerController and asks it
            // for a replacement.
            Card = card;
            TurnTakerController = turnTakerController;

            // These come first because the destroy and leaves-play helpers below index
            // _destroyActions and _leavesPlayActions directly by Before and After.
            this.InitializeDestroyActionsDictionary();
            this.InitializeLeavesPlayActionsDictionary();
            this._destroyTriggers = new List<ITrigger>();

            _cannotPerformActions = new Dictionary<Type, List<Func<TurnTakerController, bool>>>();

            _cannotDealDamage = new List<Func<Card, bool>>();

            _otherCardsThatCannotBePlayed = new List<Func<Card, bool>>();

            // Defaults: damage simulation is on, fast coroutines are allowed while pretending, and
            // triggers may be added before the card enters play; subclasses can change these.
            RunModifyDamageAmountSimulationForThisCard = true;

            AllowFastCoroutinesDuringPretend = true;

            AllowAddingTriggersBeforeEnteringPlay = true;

            _temporaryTriggers = new List<ITrigger>();

            // The maker is given this controller; the calls below register the strings every card
            // shows by default.
            SpecialStringMaker = new SpecialStringMaker(this);

            // Handle some special string makers by default
            if (Card.IsLimited)
                SpecialStringMaker.ShowIfLimitedAndInPlay();

            SpecialStringMaker.ShowCardThisCardIsNextTo(Card);
            SpecialStringMaker.ShowCardThisCardIsUnder(Card);

            _associatedCardSources = new List<CardSource>();
            _actionSources = new List<GameAction>();

            this.AssociatedTriggers = new List<ITrigger>();

            _temporaryVariables = new Dictionary<string, object>();
        }
        #endregion CardController
		

		#region Variables
        /// <summary>
        /// The custom accessors forward to a private delegate so that RemoveAllTriggers can walk
        /// its invocation list and call each handler before unsubscribing it.
        /// </summary>
        public event Action<GameController> RemoveTriggers
        {
            add
            {
                RemoveTriggersInvoker += value;
            }
            remove
            {
                RemoveTriggersInvoker -= value;
            }
        }

        private Action<GameController> RemoveTriggersInvoker;

        /// <summary>
        /// Maps a GameAction type to predicates; if any predicate returns true for a turn taker
        /// controller, AskIfTurnTakerCanPerformAction reports that the turn taker cannot perform
        /// that action type.
        /// </summary>
        private Dictionary<Type, List<Func<TurnTakerController, bool>>> _cannotPerformActions;

        private List<Func<Card, bool>> _otherCardsThatCannotBePlayed;

        /// <summary>
        /// Predicates read by AskIfCardCanDealDamage; a single true result means the card cannot
        /// deal damage.
        /// </summary>
        private List<Func<Card, bool>> _cannotDealDamage;

        /// <summary>
        /// Queued parameterless coroutines to run before or after the card leaves play; each one is
        /// removed once it has run.
        /// </summary>
        private Dictionary<BeforeOrAfter, List<Func<IEnumerator>>> _leavesPlayActions;

        /// <summary>
        /// Queued coroutines to run before or after the card is destroyed; each receives the
        /// triggering action and is removed once it has run.
        /// </summary>
        private Dictionary<BeforeOrAfter, List<Func<GameAction, IEnumerator>>> _destroyActions;

        /// <summary>
        /// SelfDestructTriggers that are also registered through AddTrigger, tracked separately so
        /// they can be listed or removed as a group.
        /// </summary>
        private List<ITrigger> _destroyTriggers;

        private Dictionary<string, object> _temporaryVariables;

        private DamageType? SelectDamageTypeForDealDamageAction_SelectedDamageType;

        private Card SelectDamageTypeForDealDamageAction_SelectedTarget;

        private DealDamageAction _preventedDamage;

        /// <summary>
        /// In-play triggers added through AddTrigger; RemoveAllTriggers unregisters these, subject
        /// to its keep rules.
        /// </summary>
        private List<ITrigger> _triggers = new List<ITrigger>();

        /// <summary>
        /// Triggers created with outOfPlayTrigger set; RemoveAllTriggers unregisters these only
        /// when includingOutOfPlay is true.
        /// </summary>
        private List<ITrigger> _outOfPlayTriggers = new List<ITrigger>();

        private List<Power> _powersInUse = new List<Power>();

        private Dictionary<object, CardSource.Limitation> _cardSourceLimitations = new Dictionary<object, CardSource.Limitation>();

        #endregion Variables
		

		#region Properties
        public bool? OverrideAllowReplacements { get; set; }

        /// <summary>
        /// Returns the last limitation in the dictionary's enumeration order, or null when no
        /// limitation is stored.
        /// </summary>
        protected CardSource.Limitation? CardSourceLimitation
        {
            get
            {
                if (_cardSourceLimitations.Values.Count() > 0)
                {
                    return _cardSourceLimitations.Values.LastOrDefault();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Override to true to set up a card with a flippable side.
        /// </summary>
        public virtual bool HasFlippedSide => false;

        public IEnumerable<HeroTurnTakerController> AllHeroControllers => GameController.AllHeroControllers;

        public virtual bool AllowFastCoroutinesDuringPretend { get; set; }

        public virtual bool CanBeMovedOutOfGame
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanBeDestroyed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True when the card can be played in the GameController's current active turn phase.
        /// </summary>
        public bool CanBePlayedNow
        {
            get
            {
                return CanBePlayedInTurnPhase(GameController.ActiveTurnPhase);
            }
        }

        private Card _thisCard;

        /// <summary>
        /// Returns the card GameController substitutes for the stored one when this controller is
        /// the source, and otherwise the stored card.
        /// </summary>
        public Card Card
        {
            get
            {
                Card cardWithReplacements = GameController.DoesCardGetReplaced(_thisCard, GetCardSource());
                if (cardWithReplacements != null)
                {
                    return cardWithReplacements;
                }

                return _thisCard;
            }
            private set
            {
                _thisCard = value;
            }
        }

        /// <summary>
        /// Bypasses the replacement lookup, for code that must refer to the physical card this
        /// controller was built with.
        /// </summary>
        public Card CardWithoutReplacements => _thisCard;

        public bool AreTriggersActive { get; private set; }

        /// <summary>
        /// Goes through TurnTaker, and so through the possibly replaced TurnTakerController, before
        /// a separate replacement lookup on the character card itself.
        /// </summary>
        public Card CharacterCard
        {
            get
            {
                Card cardWithReplacements = GameController.DoesCardGetReplaced(TurnTaker.CharacterCard, GetCardSource());
                if (cardWithReplacements != null)
                {
                    return cardWithReplacements;
                }

                return TurnTaker.CharacterCard;
            }
        }

        /// <summary>
        /// With a single character card this returns a new one-item list holding the possibly
        /// replaced CharacterCard; otherwise it returns the turn taker's own CharacterCards.
        /// </summary>
        public IEnumerable<Card> CharacterCards
        {
            get
            {
                if (!TurnTakerController.HasMultipleCharacterCards)
                {
                    return new List<Card>() { CharacterCard };
                }
                return TurnTaker.CharacterCards;
            }
        }

        public Card CharacterCardWithoutReplacements => TurnTakerControllerWithoutReplacements.TurnTaker.CharacterCard;

        public IEnumerable<Card> CharacterCardsWithoutReplacements => TurnTakerControllerWithoutReplacements.TurnTaker.CharacterCards;

        public CharacterCardController CharacterCardController => TurnTakerController.CharacterCardController;

        /// <summary>
        /// Reads the stored controller, not the TurnTakerController property, because that property
        /// calls GameController itself and would recurse.
        /// </summary>
        public GameController GameController => _thisTurnTakerController.GameController;

        /// <summary>
        /// Returns null when the possibly replaced controller is not a hero controller, so callers
        /// must handle villain and environment owners.
        /// </summary>
        public HeroTurnTakerController HeroTurnTakerController
        {
            get
            {
                if (!(TurnTakerController is HeroTurnTakerController))
                {
                    return null;
                }
                return TurnTakerController.ToHero();
            }
        }

        public HeroTurnTakerController HeroTurnTakerControllerWithoutReplacements
        {
            get
            {
                if (!(TurnTakerControllerWithoutReplacements is HeroTurnTakerController))
                {
                    return null;
                }
                return TurnTakerControllerWithoutReplacements.ToHero();
            }
        }

        /// <summary>
        /// Compares the runtime type's name, so any subclass reports true and only a plain
        /// CardController instance reports false.
        /// </summary>
        public bool IsImplemented => GetType().Name != "CardController";

        /// <summary>
        /// A simple override to turn off damage amount simulation when searching triggers.
        /// </summary>
        public virtual bool RunModifyDamageAmountSimulationForThisCard { get; set; }

        public TurnTaker TurnTaker => TurnTakerController.TurnTaker;

        /// <summary>
        /// Dereferences HeroTurnTakerController without a null check, so it is only usable when the
        /// card's controller is a hero controller.
        /// </summary>
        public HeroTurnTaker HeroTurnTaker => HeroTurnTakerController.HeroTurnTaker;

        private TurnTakerController _thisTurnTakerController;

        /// <summary>
        /// Asks GameController on every read whether another controller stands in for the stored
        /// one, and falls back to the stored controller.
        /// </summary>
        public TurnTakerController TurnTakerController
        {
            get
            {
                TurnTakerController ttcWithReplacements = GameController.DoesTurnTakerControllerGetReplaced(_thisTurnTakerController, GetCardSource());
                if (ttcWithReplacements != null)
                {
                    return ttcWithReplacements;
                }

                return _thisTurnTakerController;
            }
            set
            {
                _thisTurnTakerController = value;
            }
        }

        public TurnTakerController TurnTakerControllerWithoutReplacements => _thisTurnTakerController;

        /// <summary>
        /// Chooses who decides for this card: the owner's hero controller if the owner is a hero,
        /// else the hero whose location holds the card, else null. For example, a non-hero card
        /// sitting in a hero's play area gets that hero's controller.
        /// </summary>
        public virtual HeroTurnTakerController DecisionMaker
        {
            get
            {
                if(Card.Owner.IsHero)
                {
                    return HeroTurnTakerController;
                }

                if(Card.Location.OwnerTurnTaker != null && Card.Location.OwnerTurnTaker.IsHero)
                {
                    return FindHeroTurnTakerController(Card.Location.OwnerTurnTaker.ToHero());
                }

                return null;
            }
        }

        /// <summary>
        /// Same rules as DecisionMaker, but built from the stored card and controller, so
        /// replacements have no effect.
        /// </summary>
        public virtual HeroTurnTakerController DecisionMakerWithoutReplacements
        {
            get
            {
                if (CardWithoutReplacements.Owner.IsHero)
                {
                    return TurnTakerControllerWithoutReplacements.ToHero();
                }

                if (CardWithoutReplacements.Location.OwnerTurnTaker != null && CardWithoutReplacements.Location.OwnerTurnTaker.IsHero)
                {
                    return FindHeroTurnTakerController(CardWithoutReplacements.Location.OwnerTurnTaker.ToHero());
                }

                return null;
            }
        }

        public bool UseUnityCoroutines => GameController.UseUnityCoroutines;

		#endregion Properties

		protected List<CardSource> _associatedCardSources;

        protected IEnumerable<CardSource> AssociatedCardSources => _associatedCardSources;

        protected List<GameAction> _actionSources;

        protected IEnumerable<GameAction> ActionSources => _actionSources;

        #region CardControllerAssociatedTriggerFunctions

        protected int H => GameController.Game.H;

        protected void ClearAssociatedCardSources()
        {
            _associatedCardSources = new List<CardSource>();
        }

        public bool AllowAddingTriggersBeforeEnteringPlay { get; protected set; }

        protected virtual IEnumerable<SpecialString> SpecialStrings => SpecialStringMaker.GetSpecialStrings();

        /// <summary>
        /// Rebuilds the special strings on every read in order to count them.
        /// </summary>
        public bool HasSpecialStrings => SpecialStrings.Count() > 0;

        /// <summary>
        /// Strings are offered for the effects list only while the card is in play with game text
        /// or is in a hand.
        /// </summary>
        public virtual bool AllowSpecialStringsInEffectsList => this.HasSpecialStrings && (Card.IsInPlayAndHasGameText || Card.IsInHand);

        public bool IsBeingDestroyed { get; set; }

        private const string OnlyRestoreHitPointsOncePerGame = "OnlyRestoredHitPointsOncePerGame";

        #endregion CardControllerAssociatedTriggerFunctions


        #region EngineProperties

        protected SpecialStringMaker SpecialStringMaker { get; set; }

        public virtual bool CanEnterPlay => true;


        /// <summary>
        /// These flags check whether the matching queue or trigger list currently holds anything;
        /// each Perform method below empties its queue as it runs.
        /// </summary>
        public bool HasWhenDestroyedTriggers => _destroyTriggers.Count() > 0;

        public bool HasAfterDestroyedActions => _destroyActions[BeforeOrAfter.After].Count() > 0;

        public bool HasBeforeLeavesPlayActions => _leavesPlayActions[BeforeOrAfter.Before].Count() > 0;

        public bool HasAfterLeavesPlayActions => _leavesPlayActions[BeforeOrAfter.After].Count() > 0;

        #endregion EngineProperties

        #region HelperProperties

        protected Game Game => GameController.Game;

        protected System.Random RNG => Game.RNG;

        public virtual bool UseDecisionMakerAsCardOwner => false;

        protected List<ITrigger> AssociatedTriggers { get; private set; }

        #endregion HelperProperties

        #region ActionOverriddenFunctions

        public virtual bool DoNotMoveOneShotToTrash => false;

        #endregion ActionOverriddenFunctions

        #region BasicEngineFunctions

        /// <summary>
        /// A card with nemesis icons gets a permanent +1 damage increase whenever it, by its stored
        /// card without replacements, deals damage to a target that is its nemesis.
        /// </summary>
        public void AddBaseTriggers()
        {
            if (Card.HasNemesisIcons)
            {
                this.AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(this.CardWithoutReplacements) && dealDamage.DamageSource.IsNemesisOf(dealDamage.Target), 1, this.Card);
            }
        }

        /// <summary>
        /// Runs in a fixed order: base triggers, then the card's own triggers (once only while
        /// active), then the final triggers.
        /// </summary>
        public void AddAllTriggers()
        {
            AddBaseTriggers();
            AddCardTriggers();
            AddLastTriggers();
        }

        /// <summary>
        /// Adds this turn taker's play area as the destination, unless a turn taker criterion is
        /// given and rejects this turn taker; with a null storedResults nothing is recorded.
        /// </summary>
        public virtual IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Figure out the play location of the card
            if (storedResults != null)
            {
                if (additionalTurnTakerCriteria == null || additionalTurnTakerCriteria.Criteria(TurnTaker))
                {
                    storedResults.Add(new MoveCardDestination(TurnTaker.PlayArea));
                }
            }

            yield return null;

            yield break;
        }

        public virtual IEnumerator RunIfUnableToEnterPlay()
        {
            // To be overridden if a card has a special response for being unable to enter play
            yield return null;
        }

        #region DestroyActions

        /// <summary>
        /// Returns the same delegate so the caller can hold it and later pass it to
        /// RemoveDestroyAction.
        /// </summary>
        public Func<GameAction, IEnumerator> AddBeforeDestroyAction(Func<GameAction, IEnumerator> action)
        {
            _destroyActions[BeforeOrAfter.Before].Add(action);
            return action;
        }

        #endregion DestroyActions

        #region LeavesPlayActions

        /// <summary>
        /// Registers a before-move trigger that fires when this card is about to move to any
        /// location that is not in play.
        /// </summary>
        public void AddBeforeRemovedFromPlayAction(Func<MoveCardAction, IEnumerator> action)
        {
            AddTrigger<MoveCardAction>((MoveCardAction moveCard) => moveCard.CardToMove == Card && !moveCard.Destination.IsInPlay, action, TriggerType.MoveCard, TriggerTiming.Before);
        }

        /// <summary>
        /// Registers a before-flip trigger that fires only when this card is about to be flipped
        /// face down.
        /// </summary>
        public void AddBeforeFlippedFaceDownAction(Func<FlipCardAction, IEnumerator> action)
        {
            AddTrigger<FlipCardAction>((FlipCardAction f) => f.CardToFlip.Card == Card && f.ToFaceDown, action, TriggerType.FlipCard, TriggerTiming.Before);
        }

        public Func<GameAction, IEnumerator> AddAfterDestroyedAction(Func<GameAction, IEnumerator> action)
        {
            _destroyActions[BeforeOrAfter.After].Add(action);
            return action;
        }

        /// <summary>
        /// Removes the delegate from the after-destroyed queue if present and hands it back; a
        /// delegate that is not queued is ignored.
        /// </summary>
        public Func<GameAction, IEnumerator> RemoveAfterDestroyedAction(Func<GameAction, IEnumerator> action)
        {
            if (_destroyActions[BeforeOrAfter.After].Contains(action))
            {
                _destroyActions[BeforeOrAfter.After].Remove(action);
            }
            return action;
        }

        #endregion LeavesPlayActions

        #endregion BasicEngineFunctions


        #region HelperFunctions

        public Func<IEnumerator> AddAfterLeavesPlayAction(Func<IEnumerator> action)
        {
            _leavesPlayActions[BeforeOrAfter.After].Add(action);
            return action;
        }

        public void RemoveDestroyAction(BeforeOrAfter beforeOrAfter, Func<GameAction, IEnumerator> action)
        {
            if (_destroyActions[beforeOrAfter].Contains(action))
                _destroyActions[beforeOrAfter].Remove(action);
        }

        /// <summary>
        /// Replaces both destroy queues with fresh ones, discarding every queued before and after
        /// destroy action.
        /// </summary>
        public void RemoveDestroyActions()
        {
            InitializeDestroyActionsDictionary();
        }

        /// <summary>
        /// Returns a copy, so callers can iterate it while triggers are added or removed.
        /// </summary>
        public IEnumerable<ITrigger> GetWhenDestroyedTriggers()
        {
            return new List<ITrigger>(_destroyTriggers);
        }

        /// <summary>
        /// The trigger is registered with GameController and kept in _triggers through AddTrigger,
        /// and also recorded in _destroyTriggers.
        /// </summary>
        public SelfDestructTrigger AddWhenDestroyedTrigger(Func<DestroyCardAction, IEnumerator> response, TriggerType[] triggerTypes)
        {
            SelfDestructTrigger trigger = new SelfDestructTrigger(GameController, response, triggerTypes, GetCardSource());

            _destroyTriggers.Add(AddTrigger(trigger));

            return trigger;
        }

        /// <summary>
        /// Unregisters each recorded destroy trigger from GameController and then starts a fresh
        /// list.
        /// </summary>
        public void RemoveWhenDestroyedTriggers()
        {
            foreach (ITrigger t in _destroyTriggers)
                this.RemoveTrigger(t);
            _destroyTriggers = new List<ITrigger>();
        }

        /// <summary>
        /// Only drops the trigger from the local list; it stays registered with GameController.
        /// </summary>
        public void RemoveWhenDestroyedTrigger(SelfDestructTrigger trigger)
        {
            if(_destroyTriggers.Contains(trigger))
            {
                _destroyTriggers.Remove(trigger);
            }
        }

        public SelfDestructTrigger AddWhenDestroyedTrigger(Func<DestroyCardAction, IEnumerator> response, TriggerType triggerType)
        {
            return (AddWhenDestroyedTrigger(response, new TriggerType[] { triggerType }));
        }
        /// <summary>
        /// Only records the trigger locally; it is not registered with GameController by this
        /// overload.
        /// </summary>
        public void AddWhenDestroyedTrigger(SelfDestructTrigger trigger)
        {
            _destroyTriggers.Add(trigger);
        }

        /// <summary>
        /// The response is wrapped in a parameterless lambda that passes a null GameAction, so the
        /// response must tolerate a null argument.
        /// </summary>
        public void AddAfterLeavesPlayAction(Func<GameAction, IEnumerator> response, TriggerType triggerType)
        {
            this._leavesPlayActions[BeforeOrAfter.After].Add(() => response(null));
        }

        public void AddBeforeLeavesPlayAction(Func<GameAction, IEnumerator> response, TriggerType triggerType)
        {
            this._leavesPlayActions[BeforeOrAfter.Before].Add(() => response(null));
        }

        /// <summary>
        /// Adds triggers after the base triggers and the card's own triggers have been added.
        /// </summary>
        public virtual void AddLastTriggers()
        {
        }

        /// <summary>
        /// Adds the triggers to a card, but only if it isn't already added. 
        /// </summary>
        public void AddCardTriggers()
        {
            // The flag makes repeated calls harmless until RemoveAllTriggers clears it.
            if (!AreTriggersActive)
            {
                AreTriggersActive = true;
                AddTriggers();
            }
        }

        public virtual void AddTriggers()
        {

        }

        public virtual void AddStartOfGameTriggers()
        {
        }

        /// <summary>
        /// Unregisters the triggers first so that the AreTriggersActive reset lets AddCardTriggers
        /// register them again.
        /// </summary>
        public virtual void ResetTriggers(bool includingOutOfPlayTriggers)
        {
            RemoveAllTriggers(includingOutOfPlayTriggers);
            AddCardTriggers();
        }

        /// <summary>
        /// Restores hit points to the maximum only when the card has both current and maximum hit
        /// points, then adds the base triggers.
        /// </summary>
        public IEnumerator BasePlay()
        {
            // Restore HP automatically
            if (Card.HitPoints.HasValue)
            {
                if (Card.MaximumHitPoints.HasValue)
                {
                    this.Card.RestoreHPToMaximum();
                }
            }
            AddBaseTriggers();
            yield return null;
        }

        /// <summary>
        /// With no checkers for type T the answer is true; the first checker that returns true
        /// makes it false and stops the loop.
        /// </summary>
        public bool AskIfTurnTakerCanPerformAction<T>(TurnTakerController ttc) where T : GameAction
        {
            bool result = true;
            if (_cannotPerformActions.ContainsKey(typeof(T)))
            {
                foreach (Func<TurnTakerController, bool> checker in _cannotPerformActions[typeof(T)])
                {
                    bool cannot = checker(ttc);
                    if (cannot)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public virtual bool AskIfCardContainsKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            return card.DoKeywordsContain(keyword, evenIfUnderCard, evenIfFaceDown);
        }

        /// <summary>
        /// This function can be used to give a card additional temporary keywords based on other cards on the board.
        /// </summary>
        public virtual IEnumerable<string> AskForCardAdditionalKeywords(Card card)
        {
            return new List<string>();
        }

        /// <summary>
        /// An empty checker list means every card can deal damage; the first true checker makes the
        /// answer false.
        /// </summary>
        public bool AskIfCardCanDealDamage(Card card)
        {
            bool result = true;
            foreach (Func<Card, bool> checker in _cannotDealDamage)
            {
                bool cannot = checker(card);
                if (cannot)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        #endregion BasicEngineFunctions


        #region EngineFunctions

        /// <summary>
        /// Works over a ToList snapshot so removing each action after it runs does not disturb the
        /// loop, and actions queued during the run wait for a later call. For example, with two
        /// queued actions both run in order and the queue ends empty.
        /// </summary>
        public IEnumerator PerformBeforeDestroyActions(GameAction gameAction)
        {
            var destroyActions = _destroyActions[BeforeOrAfter.Before].ToList();
            foreach (var action in destroyActions)
            {
                var coroutine = action(gameAction);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                _destroyActions[BeforeOrAfter.Before].Remove(action);
            }
        }

        /// <summary>
        /// Same pattern as the before-destroy runner: snapshot, run each action with the destroy
        /// action, then remove it so it runs once.
        /// </summary>
        public IEnumerator PerformAfterDestroyedActions(DestroyCardAction destroy)
        {
            var destroyActions = _destroyActions[BeforeOrAfter.After].ToList();
            foreach (var action in destroyActions)
            {
                var coroutine = action(destroy);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                _destroyActions[BeforeOrAfter.After].Remove(action);
            }


        }

        /// <summary>
        /// Runs each queued before-leaves-play action from a snapshot and removes it after it
        /// completes.
        /// </summary>
        public IEnumerator PerformBeforeLeavesPlayActions()
        {
            var leavesPlayActions = _leavesPlayActions[BeforeOrAfter.Before].ToList();
            foreach (var action in leavesPlayActions)
            {
                var coroutine = action();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                _leavesPlayActions[BeforeOrAfter.Before].Remove(action);
            }
        }

        /// <summary>
        /// Runs each queued after-leaves-play action from a snapshot and removes it after it
        /// completes.
        /// </summary>
        public IEnumerator PerformAfterLeavesPlayActions()
        {
            var leavesPlayActions = _leavesPlayActions[BeforeOrAfter.After].ToList();
            foreach (var action in leavesPlayActions)
            {
                var coroutine = action();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                _leavesPlayActions[BeforeOrAfter.After].Remove(action);
            }
        }

        public virtual IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
            yield return null;
        }

        public IEnumerable<ITrigger> FindTriggersWhere(Func<ITrigger, bool> criteria)
        {
            return GameController.FindTriggersWhere(criteria);
        }

        public virtual IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// First invokes each RemoveTriggers handler with the GameController and unsubscribes it;
        /// GetInvocationList returns a copy, so unsubscribing inside the loop is allowed.
        /// </summary>
        public virtual void RemoveAllTriggers(bool includingOutOfPlay = true, bool includeUnresolvedOnDestroyTriggers = true, bool includeNemesisTriggers = true, bool includingSelfDestructTriggers = false, bool includePretendGameOverTriggers = false)
        {
            if (RemoveTriggersInvoker != null)
            {
                foreach (Action<GameController> CardTrigger in RemoveTriggersInvoker.GetInvocationList())
                {
                    CardTrigger(GameController);
                    RemoveTriggers -= CardTrigger;
                }
            }
            foreach (ITrigger trigger in _triggers)
            {
                bool remove = true;
                // All three conditions must hold for a SelfDestructTrigger to be kept.
                if(!includingSelfDestructTriggers && trigger is SelfDestructTrigger && !(trigger as SelfDestructTrigger).HasResolved && IsBeingDestroyed)
                {
                    // this is so we don't remove the triggers that are calling DestroyCardAction
                    remove = false;
                }

                // Nemesis damage increases are kept when includeNemesisTriggers is false, so the
                // nemesis bonus can survive a partial reset.
                if (!includeNemesisTriggers && trigger is IncreaseDamageTrigger && (trigger as IncreaseDamageTrigger).IsNemesisEffect)
                {
                    remove = false;
                }

                // Triggers typed PretendGameOver survive unless includePretendGameOverTriggers is
                // true.
                if(!includePretendGameOverTriggers && trigger.Types.Contains(TriggerType.PretendGameOver))
                {
                    remove = false;
                }

                if (remove)
                {
                    RemoveTrigger(trigger);
                }
            }
            if(includingOutOfPlay)
            {
                foreach (ITrigger trigger in _outOfPlayTriggers)
                {
                    RemoveTrigger(trigger);
                }
            }
            // Cleared even when some triggers were kept, so the next AddCardTriggers call runs
            // AddTriggers again.
            AreTriggersActive = false;
        }

        /// <summary>
        /// Walks every CardControllerListType value and removes this controller from the list of
        /// that type.
        /// </summary>
        public void RemoveFromAllLists()
        {
            foreach (var value in GenericEnumerationExtensions.GetEnumerable<CardControllerListType>())
            {
                RemoveThisCardControllerFromList(value);
            }
        }

        /// <summary>
        /// Forwards the flags to RemoveAllTriggers, passing the last two by name so each reaches
        /// its matching parameter.
        /// </summary>
        public void RemoveAllTriggersAndRemoveFromLists(bool includeOutOfPlayTriggers = false, bool includeUnresolvedOnDestroyTriggers = true, bool includeSelfDestructTriggers = false, bool includePretendGameOverTriggers = false)
        {
            RemoveAllTriggers(includeOutOfPlayTriggers, includeUnresolvedOnDestroyTriggers, includingSelfDestructTriggers: includeSelfDestructTriggers, includePretendGameOverTriggers: includePretendGameOverTriggers);
        }

        public void RemoveTrigger(ITrigger trigger, bool includeOutOfPlay = false)
        {
            GameController.RemoveTrigger(trigger, includeOutOfPlay);
        }

        /// <summary>
        /// The default implementation only logs a warning naming the card's definition identifier,
        /// so cards with powers must override it.
        /// </summary>
        public virtual IEnumerator UsePower(int index = 0)
        {
            Log.Warning(string.Format("Empty implementation of CardController.UsePower: {0}", Card.Definition.Identifier));
            yield return null;
        }

        #endregion EngineFunctions

        /// <summary>
        /// The card source is built with the effect passed in, and the add runs through the Unity
        /// or exhaust path like the other coroutines here.
        /// </summary>
        protected IEnumerator AddStatusEffect(StatusEffect effect, bool showMessage = true)
        {
            var coroutine = GameController.AddStatusEffect(effect, showMessage, GetCardSource(effect));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        #region TriggerFunctions

        /// <summary>
        /// outOfPlayTrigger chooses the local list, which decides whether RemoveAllTriggers removes
        /// the trigger by default or only when includingOutOfPlay is true.
        /// </summary>
        protected ITrigger AddTrigger<T>(Func<T, bool> criteria, Func<T, IEnumerator> response, IEnumerable<TriggerType> types, TriggerTiming timing, IEnumerable<ActionDescription> actionTypes = null, bool isConditional = false, bool requireActionSuccess = true, bool? isActionOptional = null, bool outOfPlayTrigger = false, bool? orderMatters = null, TriggerPriority? priority = null) where T : GameAction
        {
            Trigger<T> trigger = new Trigger<T>(GameController, criteria, response, types, timing, GetCardSource(), actionTypes, isConditional, requireActionSuccess, isActionOptional, outOfPlayTrigger, orderMatters, priority);
            GameController.AddTrigger(trigger);
            if (outOfPlayTrigger)
                _outOfPlayTriggers.Add(trigger);
            else
                _triggers.Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Wraps a single trigger type in a list; ActionDescription.Unspecified becomes a null
        /// action-type list rather than a one-item list.
        /// </summary>
        protected ITrigger AddTrigger<T>(Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerType type, TriggerTiming timing, ActionDescription actionType = ActionDescription.Unspecified, bool isConditional = false, bool requireActionSuccess = true, bool? isActionOptional = null, bool outOfPlayTrigger = false, bool? orderMatters = null, TriggerPriority? priority = null) where T : GameAction
        {
            List<TriggerType> triggerTypes = new List<TriggerType>();
            triggerTypes.Add(type);
            List<ActionDescription> actionTypes = null;
            if (actionType != ActionDescription.Unspecified)
            {
                actionTypes = new List<ActionDescription>();
                actionTypes.Add(actionType);
            }
            return AddTrigger(criteria, response, triggerTypes, timing, actionTypes, isConditional, requireActionSuccess, isActionOptional, outOfPlayTrigger, orderMatters, priority);
        }

        #endregion TriggerFunctions

        #region HelperFunctions

        /// <summary>
        /// Always records the trigger as in play, whatever the trigger itself says about
        /// out-of-play use.
        /// </summary>
        public ITrigger AddTrigger(ITrigger trigger)
        {
            GameController.AddTrigger(trigger);
            _triggers.Add(trigger);
            return trigger;
        }

        private List<ITrigger> _temporaryTriggers = new List<ITrigger>();

        /// <summary>
        /// Only records the trigger for later removal; registering it with GameController is up to
        /// the caller.
        /// </summary>
        protected ITrigger AddToTemporaryTriggerList(ITrigger trigger)
        {
            _temporaryTriggers.Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Unregisters every recorded temporary trigger from GameController and starts a fresh
        /// list.
        /// </summary>
        protected void RemoveTemporaryTriggers()
        {
            _temporaryTriggers.ForEach(t => { RemoveTrigger(t); });
            _temporaryTriggers = new List<ITrigger>();
        }

        #endregion HelperFunctions
    }
}
