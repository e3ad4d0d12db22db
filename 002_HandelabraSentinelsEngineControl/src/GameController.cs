/*
 * Holds the engine's view of one running Game and is the central point through which game actions
 * are started and checked. The constructor builds the trigger manager, one card-controller list
 * per list type, the status effect manager and one controller per turn taker, then re-adds every
 * card and status-effect trigger. Action helpers such as BulkMoveCards wrap their arguments in a
 * GameAction, pass it to DoAction, and either run the result as a Unity coroutine or exhaust it at
 * once. The query methods decide whether something may happen. They check inhibitors, game-over
 * state, flipped cards and preview mode, then ask in-play card controllers and status effect
 * controllers for a veto.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.Achievements;
using System.Dynamic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        public bool AllowInhibitors;

        private PromoCardManager _promoCardManager;
        private AchievementManager _achievementManager;
        private StatusEffectManager _statusEffectManager;
        /// <summary>
        /// Holds one list for every CardControllerListType value, all created in the constructor,
        /// so a lookup by list type always finds a key.
        /// </summary>
        private Dictionary<CardControllerListType, List<CardController>> _cardControllerLists;

        /// <summary>
        /// Real and pretend game over are tracked separately. When only the pretend flag is set,
        /// CanPerformAction still lets phase changes and actions marked EvenIfPretendGameOver
        /// through.
        /// </summary>
        private bool _isGameOver;
        private bool _pretendGameOver;

        /// <summary>
        /// Card controllers added through AddInhibitor, which never adds the same controller twice.
        /// </summary>
        private List<CardController> _inhibitors = new List<CardController>();
        /// <summary>
        /// Maps an inhibited card controller to the predicates added for it by
        /// AddInhibitorException. Its list is created on first use, and predicates are only
        /// appended.
        /// </summary>
        private Dictionary<CardController, List<Func<GameAction, bool>>> _inhibitorExceptions = new Dictionary<CardController, List<Func<GameAction, bool>>>();

        private List<TurnTakerController> _turnTakerControllers = new List<TurnTakerController>();

        /// <summary>
        /// The two ways an action enumerator from DoAction is run. The action helpers pick one on
        /// each call by reading UseUnityCoroutines.
        /// </summary>
        public GameControllerCoroutineRunner StartCoroutine;

        public GameControllerCoroutineExhauster ExhaustCoroutine;

        public bool DebugPlayCardsDuringEphemeralTurn = true;

        public TriggerManager _triggerManager;

        public PlayerPolicies PlayerPolicies { get; set; }

        public bool AddActionsToPreview { get; set; }

        public bool HasGameStarted
        {
            get
            {
                return this.Game.HasGameStarted;
            }
        }

        public Dictionary<Card, int> MultipleInstancesOfDamageOutput { get; private set; }

        public List<GameAction> UnresolvedActions { get; private set; }

        public IEnumerable<StatusEffectController> StatusEffectControllers => this._statusEffectManager.StatusEffectControllers;

        public EndingResult? GameOverEndingResult { get; set; }

        public PromoCardManager PromoCardManager => this._promoCardManager;

        public StatusEffectManager StatusEffectManager => this._statusEffectManager;

        public static string HasPromoCardBeenUnlockedString => "HasBeenUnlocked";

        public static string HasVillainBeenDefeatedString => "HasBeenDefeated";

        public static string WasLastHeroStanding => "WasLastHeroStanding";

        public static string HasLostToVillain => "HasLostToVillain";

        private List<DamagePreviewResult> _damagePreviewResults;

        public PlayerMode PlayerMode;

        private event GameControllerActionEvent OnDidApplyActionChangesInvoker;

        private event GameControllerActionEvent OnDidPerformActionInvoker;

        private event GameControllerDecisionEvent OnMakeDecisionsInvoker;

        private event GameControllerMessageEvent OnSendMessageInvoker;

        private event GameControllerActionEvent OnWillApplyActionChangesInvoker;

        private event GameControllerActionEvent OnWillPerformActionInvoker;

        private event GetPersistentValueFromView OnGetPersistentValueFromViewInvoker;

        private event SetPersistentValueInView OnSetPersistentValueInViewInvoker;

        /// <summary>
        /// Each public event only forwards subscribe and unsubscribe to its private backing event,
        /// so only GameController itself can raise it.
        /// </summary>
        public event GameControllerActionEvent OnDidApplyActionChanges
        {
            add
            {
                this.OnDidApplyActionChangesInvoker += value;
            }
            remove
            {
                this.OnDidApplyActionChangesInvoker -= value;
            }
        }

        public event GameControllerActionEvent OnDidPerformAction
        {
            add
            {
                this.OnDidPerformActionInvoker += value;
            }
            remove
            {
                this.OnDidPerformActionInvoker -= value;
            }
        }

        public event GameControllerDecisionEvent OnMakeDecisions
        {
            add
            {
                this.OnMakeDecisionsInvoker += value;
            }
            remove
            {
                this.OnMakeDecisionsInvoker -= value;
            }
        }

        public event GameControllerMessageEvent OnSendMessage
        {
            add
            {
                this.OnSendMessageInvoker += value;
            }
            remove
            {
                this.OnSendMessageInvoker -= value;
            }
        }

        public event GameControllerActionEvent OnWillApplyActionChanges
        {
            add
            {
                this.OnWillApplyActionChangesInvoker += value;
            }
            remove
            {
                this.OnWillApplyActionChangesInvoker -= value;
            }
        }

        public event GameControllerActionEvent OnWillPerformAction
        {
            add
            {
                this.OnWillPerformActionInvoker += value;
            }
            remove
            {
                this.OnWillPerformActionInvoker -= value;
            }
        }

        public event GetPersistentValueFromView OnGetPersistentValueFromView
        {
            add
            {
                this.OnGetPersistentValueFromViewInvoker += value;
            }
            remove
            {
                this.OnGetPersistentValueFromViewInvoker -= value;
            }
        }

        public event SetPersistentValueInView OnSetPersistentValueInView
        {
            add
            {
                this.OnSetPersistentValueInViewInvoker += value;
            }
            remove
            {
                this.OnSetPersistentValueInViewInvoker -= value;
            }
        }

        /// <summary>
        /// Unlike ActiveTurnTaker, this reads Game without checking it for null.
        /// </summary>
        public TurnPhase ActiveTurnPhase
        {
            get
            {
                return this.Game.ActiveTurnPhase;
            }
        }

        public TurnTaker ActiveTurnTaker
        {
            get
            {
                if (this.Game != null)
                {
                    return this.Game.ActiveTurnTaker;
                }

                return null;
            }
        }

        /// <summary>
        /// Gives null while no turn phase is active. Otherwise it gives the first controller whose
        /// TurnTaker is the game's active turn taker, or null if none matches.
        /// </summary>
        public TurnTakerController ActiveTurnTakerController
        {
            get
            {
                if (this.Game.ActiveTurnPhase != null)
                {
                    return this.TurnTakerControllers.FirstOrDefault((TurnTakerController c) => c.TurnTaker == this.Game.ActiveTurnTaker);
                }

                return null;
            }
        }

        /// <summary>
        /// Every controller whose turn taker is a hero is cast directly. A hero controller that is
        /// not a HeroTurnTakerController makes the enumeration throw InvalidCastException.
        /// </summary>
        public IEnumerable<HeroTurnTakerController> AllHeroControllers => from turnTakerController
                                                                          in this.TurnTakerControllers
                                                                          where turnTakerController.TurnTaker.IsHero
                                                                          select (HeroTurnTakerController)turnTakerController;

        public IEnumerable<HeroTurnTaker> AllHeroes => from heroC
                                                       in this.AllHeroControllers
                                                       select heroC.HeroTurnTaker;

        public IEnumerable<TurnTaker> AllTurnTakers => from ttc
                                                       in this.TurnTakerControllers
                                                       select ttc.TurnTaker;

        /// <summary>
        /// Created empty as the last step of the constructor. UseUnityCoroutines is the negation of
        /// PeekFastCoroutines.
        /// </summary>
        private Stack<bool> ForceFastCoroutines { get; set; }

        public Game Game { get; private set; }

        public bool IsGameOver
        {
            get
            {
                return this.IsRealGameOver || this.IsPretendGameOver;
            }
        }

        public bool IsRealGameOver
        {
            get
            {
                return this._isGameOver;
            }
            set
            {
                this._isGameOver = value;
            }
        }

        public bool IsPretendGameOver
        {
            get
            {
                return this._pretendGameOver;
            }
        }

        public bool PretendMode { get; private set; }

        public bool PreviewMode { get; set; }

        /// <summary>
        /// True only when neither pretend mode nor preview mode is on.
        /// </summary>
        public bool RealMode
        {
            get
            {
                return !this.PretendMode && !this.PreviewMode;
            }
        }

        /// <summary>
        /// Filled by AddTurnTakerController, which the constructor calls once for each turn taker
        /// in the game.
        /// </summary>
        public IEnumerable<TurnTakerController> TurnTakerControllers
        {
            get
            {
                return this._turnTakerControllers;
            }
        }

        public bool UseUnityCoroutines
        {
            get
            {
                return !this.PeekFastCoroutines();
            }
        }

        /// <summary>
        /// Builds the action with the card source when one is given, and otherwise with the
        /// controller as its origin. The run step is shared by the other action helpers. With Unity
        /// coroutines the caller's coroutine waits on the started one. Otherwise the action is run
        /// to completion at once, and a single null is yielded so the method stays a valid one-step
        /// enumerator.
        /// </summary>
        public IEnumerator UpdateNemesisIdentifiers(CardController controller, IEnumerable<string> nemesisIdentifiers, CardSource cardSource)
        {
            SetNemesisIdentifiersAction setNemesisIdentifiersAction = null;
            if (cardSource != null)
            {
                setNemesisIdentifiersAction = new SetNemesisIdentifiersAction(cardSource, controller, nemesisIdentifiers);
            }
            else
            {
                setNemesisIdentifiersAction = new SetNemesisIdentifiersAction(this, controller, nemesisIdentifiers);
            }

            IEnumerator performer = this.DoAction(setNemesisIdentifiersAction);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(performer);
            }
            else
            {
                this.ExhaustCoroutine(performer);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// The order here matters. Card-controller lists and the status effect manager exist before
        /// turn taker controllers are added, and ActivateAllTriggers and ActivateAllStatusEffects
        /// run only once every controller is in place.
        /// </summary>
        public GameController(Game game)
        {
            this.Game = game;

            this._triggerManager = new TriggerManager(this);
            this._cardControllerLists = new Dictionary<CardControllerListType, List<CardController>>();
            // Pre-creates a list for every enum value so later code can index _cardControllerLists
            // without checking for missing keys.
            foreach (CardControllerListType cardControllerListType in GenericEnumerationExtensions.GetEnumerable<CardControllerListType>())
            {
                this._cardControllerLists.Add(cardControllerListType, new List<CardController>());
            }
            this._statusEffectManager = new StatusEffectManager(this);

            foreach (TurnTaker turnTaker in game.TurnTakers)
            {
                this.AddTurnTakerController(turnTaker, null);
            }

            this.PlayerPolicies = new PlayerPolicies();

            this.ActivateAllTriggers();
            this.ActivateAllStatusEffects();

            this._promoCardManager = new PromoCardManager(this);
            this._achievementManager = new AchievementManager(this);
            this.MultipleInstancesOfDamageOutput = new Dictionary<Card, int>();
            this.UnresolvedActions = new List<GameAction>();

            this.ForceFastCoroutines = new Stack<bool>();
        }

        /// <summary>
        /// Rebuilds a trigger for each status effect stored in the Game. Each one gets a CardSource
        /// made from the card controller of the effect's source card.
        /// </summary>
        public void ActivateAllStatusEffects()
        {
            foreach (StatusEffect statusEffect in Game.StatusEffects)
            {
                this._statusEffectManager.GenerateStatusEffectTrigger(statusEffect, new CardSource(FindCardController(statusEffect.CardSource)));
            }
        }

        /// <summary>
        /// Works in four passes. Start-of-game triggers go on every card controller, since the
        /// predicate accepts every card. Base and card triggers go on in-play cards with game text.
        /// Last triggers follow in a separate pass, so every card's base and card triggers are
        /// added before any card's last triggers. Turn taker triggers come at the end.
        /// </summary>
        public void ActivateAllTriggers()
        {
            IEnumerable<CardController> allCardControllers;

            foreach (var item in FindCardControllersWhere(card => true))
            {
                item.AddStartOfGameTriggers();
            } 

            allCardControllers = FindCardControllersWhere((Card card) => card.IsInPlayAndHasGameText);

            foreach (CardController cardController in allCardControllers)
            {
                // A card that is currently flipped gets no triggers unless its controller has a
                // flipped side.
                if (cardController.HasFlippedSide || !cardController.Card.IsFlipped)
                {
                    cardController.AddBaseTriggers();
                    cardController.AddCardTriggers();
                }
            }

            foreach (CardController cardController in allCardControllers)
            {
                if (cardController.HasFlippedSide || !cardController.Card.IsFlipped)
                {
                    cardController.AddLastTriggers();
                }
            }

            foreach (TurnTakerController turnTakerController in this.TurnTakerControllers)
            {
                turnTakerController.AddTriggers();
            }
        }

        public void AddInhibitor(CardController cardController)
        {
            if (!this._inhibitors.Contains(cardController))
            {
                this._inhibitors.Add(cardController);
            }
        }

        /// <summary>
        /// Inhibits the card at once and adds a hidden After trigger on T. When criteriaToExpire
        /// matches, that trigger removes the inhibitor and then removes itself.
        /// </summary>
        public void AddTemporaryInhibitor<T>(CardController cardToInhibit, Func<T, bool> criteriaToExpire, CardSource cardSource) where T : GameAction
        {
            this.AddInhibitor(cardToInhibit);

            // Declared before the delegate so the delegate captures the variable. The delegate
            // reads the trigger's assigned value when it runs, which is after the trigger has been
            // added.
            Trigger<T> trigger = null;
            Func<T, IEnumerator> onExpire = delegate (T action)
                {
                    this.RemoveInhibitor(cardToInhibit);
                    RemoveTrigger(trigger);
                    return DoNothing();
                };

            trigger = new Trigger<T>(this, criteriaToExpire, onExpire, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.After, cardSource);
            this.AddTrigger(trigger);
        }

        /// <summary>
        /// The expiry bookkeeping is left entirely to the trigger manager.
        /// </summary>
        public void AddTemporaryTriggerInhibitor<T>(Func<ITrigger, bool> triggerCriteria, Func<T, bool> expiryCriteria, CardSource cardSource) where T : GameAction
        {
            this._triggerManager.AddTemporaryTriggerInhibitor(triggerCriteria, expiryCriteria, cardSource);
        }

        /// <summary>
        /// A card may collect several allow predicates. The list is created on the first call for
        /// that card and only appended to after that.
        /// </summary>
        public void AddInhibitorException(CardController inhibitedCard, Func<GameAction, bool> criteriaToAllow)
        {
            if (!this._inhibitorExceptions.ContainsKey(inhibitedCard))
            {
                this._inhibitorExceptions.Add(inhibitedCard, new List<Func<GameAction, bool>>());
            }
            this._inhibitorExceptions[inhibitedCard].Add(criteriaToAllow);
        }

        public void AddTrigger(ITrigger trigger) 
        {
            this._triggerManager.AddTrigger(trigger);
        }

        public void AddTrigger<T>(Trigger<T> trigger) where T : GameAction
        {
            this._triggerManager.AddTrigger(trigger);
        }

        /// <summary>
        /// Without an explicit responsible turn taker, one is chosen in this order. It is the
        /// destination's owner when that owner also owns the first card's current location.
        /// Otherwise it is the card source's turn taker, then taker's turn taker, or null. For
        /// example, moving two cards from a hero's deck to that hero's trash makes that hero
        /// responsible. Only the first card is examined.
        /// </summary>
        public IEnumerator BulkMoveCards(TurnTakerController taker, IEnumerable<Card> cardsToMove, Location destination, bool toBottom = false, bool performBeforeDestroyActions = true, TurnTaker responsibleTurnTaker = null, bool isDiscard = false, CardSource cardSource = null)
        {
            BulkMoveCardsAction moveTopCards = null;

            if (responsibleTurnTaker == null)
            {
                if (cardsToMove.Count() > 0 && destination.OwnerTurnTaker == cardsToMove.First().Location.OwnerTurnTaker)
                {
                    responsibleTurnTaker = destination.OwnerTurnTaker;
                }
                else if (cardSource != null)
                {
                    responsibleTurnTaker = cardSource.TurnTakerController.TurnTaker;
                }
                else if (taker != null)
                {
                    responsibleTurnTaker = taker.TurnTaker;
                }
            }

            if (cardSource != null)
            {
                moveTopCards = new BulkMoveCardsAction(cardSource, cardsToMove, destination, toBottom, responsibleTurnTaker, performBeforeDestroyActions, isDiscard);
            }
            else
            {
                moveTopCards = new BulkMoveCardsAction(this, cardsToMove, destination, toBottom, responsibleTurnTaker, performBeforeDestroyActions, isDiscard);
            }

            IEnumerator move = this.DoAction(moveTopCards);
            if (this.UseUnityCoroutines)
            {
                yield return this.StartCoroutine(move);
            }
            else
            {
                this.ExhaustCoroutine(move);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// A null card source may always act. Otherwise the answer is false if any associated
        /// trigger is inhibited, which returns early without logging. It is also false if the game
        /// is over, the source's controller is inhibited, or the card has flipped since the source
        /// was made. Those last three are all evaluated, so each reason that applies is logged.
        /// </summary>
        public bool CanCardSourcePerformActions(CardSource cardSource)
        {
            if (cardSource != null)
            {
                var gameIsOver = this.IsGameOver;
                if (gameIsOver)
                {
                    Log.Debug("The game is over, so " + cardSource.Card.Title + " cannot do anything else.");
                }

                if (cardSource != null && cardSource.AssociatedTriggers.Any(t => this._triggerManager.IsTriggerInhibited(t)))
                {
                    return false;
                }

                var cardSourceInhibited = cardSource != null && this.IsInhibited(cardSource.CardController, null);
                if (cardSourceInhibited)
                {
                    Log.Debug(cardSource.Card.Title + "'s remaining actions are cancelled.");
                }

                var wrongSide = IsCardOnWrongSide(cardSource);
                if (wrongSide)
                {
                    Log.Debug(cardSource.Card.Title + " has been flipped over, so it can no longer do things from the previous side.");
                }

                return !(gameIsOver || cardSourceInhibited || wrongSide);
            }
            return true;
        }

        /// <summary>
        /// Applies only to sources that cannot act from the other side, are not for a status
        /// effect, and recorded a flip state. For example, a source recorded with IsFlipped false
        /// whose card is now flipped gives true.
        /// </summary>
        private bool IsCardOnWrongSide(CardSource cardSource)
        {
            if (cardSource != null && !cardSource.CanPerformActionsFromOtherSide && !cardSource.IsForStatusEffect)
            {
                if (cardSource.IsFlipped != null)
                {
                    return cardSource.IsFlipped.Value != cardSource.Card.IsFlipped;
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the action reports that it cannot be cancelled.
        /// </summary>
        public IEnumerator CancelAction(GameAction action, bool showOutput = true, bool cancelRelatedDecisions = true, CardSource cardSource = null)
        {
            if (action.CanBeCancelled)
            {
                CancelAction cancelAction = null;

                if (cardSource != null)
                {
                    cancelAction = new CancelAction(cardSource, action, showOutput, cancelRelatedDecisions);
                }
                else
                {
                    cancelAction = new CancelAction(this, action, showOutput, cancelRelatedDecisions);
                }


                IEnumerator cancelEnumerator = this.DoAction(cancelAction);
                if (this.UseUnityCoroutines)
                {
                    yield return this.StartCoroutine(cancelEnumerator);
                }
                else
                {
                    this.ExhaustCoroutine(cancelEnumerator);
                    yield return null;
                }
            }

            yield break;
        }

        /// <summary>
        /// A non-null result means damage is prevented: it is the first preventer found. Null means
        /// damage is allowed, and a source that is not a card always gives null.
        /// </summary>
        public CardSource CanDealDamage(DamageSource source, bool considerOutOfPlay = true, CardSource cardSource = null)
        {
            if (source != null && source.IsCard)
            {
                return CanDealDamageAllPreventers(source.Card, considerOutOfPlay, true, cardSource).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, for a card given directly. A null card gives null, which
        /// means no preventer.
        /// </summary>
        public CardSource CanDealDamage(Card card, bool considerOutOfPlay = true, CardSource cardSource = null)
        {
            if (card != null)
            {
                return CanDealDamageAllPreventers(card, considerOutOfPlay, true, cardSource).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Collects the CardSources that stop the card from dealing damage, and returns after the
        /// first one when returnOnFirst is set. It checks, in order, whether the card is out of
        /// play, out of game or an incapacitated non-target, then each in-play card's veto, then
        /// each status effect's veto. The card must not be null, because it is read unconditionally
        /// at the second check. The CanDealDamage overloads guard against null before calling this.
        /// </summary>
        public List<CardSource> CanDealDamageAllPreventers(Card card, bool considerOutOfPlay = true, bool returnOnFirst = true, CardSource cardSource = null)
        {
            List<CardSource> result = new List<CardSource>();

            // An out-of-play card counts against itself only when a calling card source is given
            // and that source is not being destroyed.
            if (considerOutOfPlay && card != null && !card.IsInPlayAndHasGameText)
            {
                if (cardSource != null && !cardSource.CardController.IsBeingDestroyed)
                {
                    result.Add(FindCardController(card).GetCardSource());
                    if (returnOnFirst)
                    {
                        return result;
                    }
                }
            }

            if (card.IsOutOfGame || (!card.IsTarget && card.IsIncapacitated))
            {
                result.Add(FindCardController(card).GetCardSource());
                if (returnOnFirst)
                {
                    return result;
                }
            }

            foreach (CardController cardController in FindCardControllersWhere((Card c) => c.IsInPlayAndHasGameText))
            {
                bool? canDealDamage = cardController.AskIfCardCanDealDamage(card);
                // A null answer means the card has no opinion, so only an explicit false counts as
                // preventing.
                if (canDealDamage != null && !canDealDamage.Value)
                {
                    result.Add(cardController.GetCardSource());
                    if (returnOnFirst)
                    {
                        return result;
                    }
                }
            }

            foreach (StatusEffectController statusEffectController in this._statusEffectManager.StatusEffectControllers)
            {
                bool? canDealDamage = statusEffectController.AskIfCardCanDealDamage(card);
                if (canDealDamage != null && !canDealDamage.Value)
                {
                    // A status effect is reported as its source card's CardSource with the effect
                    // controller attached, so the caller can tell which effect prevented the
                    // damage.
                    CardSource effectCardSource = this.FindCardController(statusEffectController.StatusEffect.CardSource).GetCardSource();
                    effectCardSource.AddAssociatedStatusEffectController(statusEffectController);
                    result.Add(effectCardSource);
                    if (returnOnFirst)
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only for a single or multiple target selection that has a damage source
        /// with a preventer and is not flagged to select anyway. Every other decision gives true.
        /// </summary>
        public bool CanDealDamage(IDecision decision)
        {
            if (decision is SelectTargetsDecision)
            {
                SelectTargetsDecision selectTargetsDecision = decision as SelectTargetsDecision;
                if (selectTargetsDecision.DamageSource != null && CanDealDamage(selectTargetsDecision.DamageSource, true, decision.CardSource) != null && !selectTargetsDecision.SelectTargetsEvenIfCannotPerformAction)
                {
                    return false;
                }
            }
            else if (decision is SelectTargetDecision)
            {
                SelectTargetDecision selectTargetDecision = decision as SelectTargetDecision;
                if (selectTargetDecision.DamageSource != null && CanDealDamage(selectTargetDecision.DamageSource, true, decision.CardSource) != null && !selectTargetDecision.SelectEvenIfCannotPerformAction)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CanDrawCards(HeroTurnTakerController httc, CardSource cardSource)
        {
            return this.CanPerformAction<DrawCardAction>(httc, cardSource);
        }

        public bool CanPlayCards(TurnTakerController ttc, CardSource cardSource)
        {
            return this.CanPerformAction<PlayCardAction>(ttc, cardSource);
        }

        public bool CanUsePowers(HeroTurnTakerController httc, CardSource cardSource, bool canBeCancelled = true)
        {
            return this.CanPerformAction<UsePowerAction>(httc, cardSource, canBeCancelled);
        }

        /// <summary>
        /// A hero or villain-team controller that is incapacitated or out of game may never play
        /// cards, use powers or draw. When canBeCancelled is false, no preventer is consulted at
        /// all.
        /// </summary>
        public bool CanPerformAction<T>(TurnTakerController ttc, CardSource cardSource = null, bool canBeCancelled = true) where T : GameAction
        {
            if (ttc != null && (ttc.IsHero || ttc.IsVillainTeam) && ttc.IsIncapacitatedOrOutOfGame && (typeof(T) == typeof(PlayCardAction) || typeof(T) == typeof(UsePowerAction) || typeof(T) == typeof(DrawCardAction)))
            {
                return false;
            }

            if (canBeCancelled)
            {
                var cardsthatmightpreventaction = this.DoAnyCardsPreventAction<T>(ttc).ToList();
                if (cardsthatmightpreventaction != null && cardsthatmightpreventaction.Count() > 0)
                {
                    if (cardSource != null)
                    {
                        foreach (var card in cardsthatmightpreventaction.ToList())
                        {
                            if (!cardSource.CardController.AskIfCardMayPreventAction<T>(ttc, this.FindCardController(card)))
                            {
                                cardsthatmightpreventaction.Remove(card);
                            }
                        }
                    }

                    if (cardsthatmightpreventaction.Count() > 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lists every preventer: in-play cards first, then the source cards of status effects. The
        /// same card can appear twice if it both prevents directly and is the source of a
        /// preventing effect.
        /// </summary>
        public IEnumerable<Card> DoAnyCardsPreventAction<T>(TurnTakerController ttc) where T : GameAction
        {
            var result = new List<Card>();

            foreach (var cardController in this.FindCardControllersWhere(card => card.IsInPlayAndHasGameText))
            {
                bool? cardPreventsAction = cardController.AskIfTurnTakerCanPerformAction<T>(ttc);

                if (cardPreventsAction != null && !cardPreventsAction.Value)
                {
                    result.Add(cardController.Card);
                }
            }

            //Check Status Effects
            foreach (var statusEffectController in this._statusEffectManager.StatusEffectControllers)
            {
                bool? canPerform = statusEffectController.CanPerformAction<T>(ttc);

                if (canPerform != null && !canPerform.Value)
                {
                    result.Add(statusEffectController.StatusEffect.CardSource);
                }
            }

            return result;
        }


        /// <summary>
        /// Uses the same checks and order as DoAnyCardsPreventAction but stops at the first
        /// preventer, giving null when there is none.
        /// </summary>
        public Card DoesAnyCardPreventAction<T>(TurnTakerController ttc) where T : GameAction
        {
            foreach (var cardController in this.FindCardControllersWhere(card => card.IsInPlayAndHasGameText))
            {
                bool? cardPreventsAction = cardController.AskIfTurnTakerCanPerformAction<T>(ttc);

                if (cardPreventsAction != null && !cardPreventsAction.Value)
                {
                    return cardController.Card;
                }
            }

            //Check Status Effects
            foreach (var statusEffectController in this._statusEffectManager.StatusEffectControllers)
            {
                bool? canPerform = statusEffectController.CanPerformAction<T>(ttc);

                if (canPerform != null && !canPerform.Value)
                {
                    return statusEffectController.StatusEffect.CardSource;
                }
            }

            return null;
        }

        /// <summary>
        /// Only in-play cards with game text are asked. Status effects are not consulted here.
        /// </summary>
        public Card DoesAnyCardPreventCardFromBeingPlayed(Card card)
        {
            foreach (var cardController in this.FindCardControllersWhere(c => c.IsInPlayAndHasGameText))
            {
                if (!cardController.AskIfCardCanBePlayed(card))
                {
                    return cardController.Card;
                }
            } 

            return null;
        }

        public CardController DoesAnyCardControllerMakeAnotherCardIndestructible(Card card)
        {
            // Only controllers registered in the MakesIndestructible list are asked. The callback
            // yields the controller itself when it answers yes, and null otherwise.
            return AskAllCardControllersInList(CardControllerListType.MakesIndestructible, (CardController cc) =>
            {
                if (cc.AskIfCardIsIndestructible(card))
                {
                    return cc;
                }
                return null;
            });
        }

        public Card DoesAnyStatusEffectControllerMakeACardIndestructible(Card card)
        {
            foreach (var item in this._statusEffectManager.StatusEffectControllers)
            {
                Card result = item.AskIfCardIsIndestructible(card);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A card is indestructible if either a listed card controller or any status effect says
        /// so.
        /// </summary>
        public bool IsCardIndestructible (Card card)
        {
            return DoesAnyCardControllerMakeAnotherCardIndestructible(card) != null || DoesAnyStatusEffectControllerMakeACardIndestructible(card) != null;
        }

        /// <summary>
        /// True if a controller in the ActivatesEffects list answers true. Otherwise it falls back
        /// to the status effect controllers.
        /// </summary>
        public bool CanActivateEffect(TurnTakerController turnTakerController, string effectKey)
        {
            return AskAllCardControllersInList(CardControllerListType.ActivatesEffects, (CardController cc) =>
            {
                return cc.AskIfActivatesEffect(turnTakerController, effectKey);
            }, false) == true || AskAllStatusEffectControllersInList(CardControllerListType.ActivatesEffects, (StatusEffectController sec) =>
            {
                return sec.AskIfActivatesEffect(turnTakerController, effectKey);
            }, false);
        }

        public bool IsCardBeingDestroyed(Card card)
        {
            return FindCardController(card).IsBeingDestroyed;
        }

        /// <summary>
        /// A non-null answer from the ModifiesKeywords controllers overrides the card's own
        /// keywords. Only a null answer falls back to the printed keywords.
        /// </summary>
        public bool DoesCardContainKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
        {
            bool? containsKeyword = AskAllCardControllersInList(CardControllerListType.ModifiesKeywords, (CardController cc) => new bool?(cc.AskIfCardContainsKeyword(card, keyword, evenIfUnderCard, evenIfFaceDown)));
            if (containsKeyword != null)
            {
                return containsKeyword.Value;
            }
            return card.DoKeywordsContain(keyword, evenIfUnderCard, evenIfFaceDown);
        }

        /// <summary>
        /// Joins the additional keywords from every keyword-modifying controller in play. A keyword
        /// added by several controllers appears several times.
        /// </summary>
        public IEnumerable<string> GetAdditionalKeywords(Card card)
        {
            List<string> result = new List<string>();
            foreach (var cardController in GetCardControllersInListAndInPlay(CardControllerListType.ModifiesKeywords, false))
            {
                result.AddRange(cardController.AskForCardAdditionalKeywords(card));
            }

            return result;
        }

        /// <summary>
        /// Runs its checks in a fixed order, and the first failing check blocks the action. Promo
        /// and achievement actions are always allowed, even after the game ends. The remaining
        /// checks are an inhibited triggering source, game over, an inhibited card source, a
        /// flipped source, an unknowable preview result, and finally any in-play card's veto.
        /// </summary>
        public bool CanPerformAction(GameAction action)
        {
            if (action is UnlockPromoCardAction || action is IncrementAchievementAction || action is UnlockAchievementAction)
            {
                return true;
            }

            if (action != null && action.CardSource != null && action.CardSource.AssociatedTriggers.Any(t => this._triggerManager.IsTriggerInhibited(t)))
            {
                Log.Debug(LogName.GameControllerEvent, "Action will not be performed because it is caused by an inhibited trigger: " + action);
                return false;
            }
            if (this.IsGameOver)
            {
                bool allowedAfterGameOver = false;
                // After a real game over nothing else passes. After a pretend game over only phase
                // changes and actions marked EvenIfPretendGameOver go through.
                if (!this.IsRealGameOver && this.IsPretendGameOver && (action is PhaseChangeAction || action.EvenIfPretendGameOver))
                {
                    allowedAfterGameOver = true;
                }
                if (!allowedAfterGameOver)
                {
                    Log.Debug(LogName.GameControllerEvent, "The game is over, so action will not be performed: " + action);
                    return false;
                }
            }
            if (action.CardSource != null && this.IsInhibited(action.CardSource.CardController, action))
            {
                Log.Debug(string.Concat(new object[]
                {
                    action.CardSource.Card.Title,
                    " cannot do anything else: ",
                    action
                }));
                return false;
            }
            // A card that has flipped may still have its target leave play, but it cannot take any
            // other action from its former side.
            if (IsCardOnWrongSide(action.CardSource) && !(action is TargetLeavesPlayAction))
            {
                Log.Debug(action.CardSource.Card.Title + " has been flipped over, so it can no longer do things from the previous side.");
                return false;
            }
            // In preview mode, once the damage preview result can no longer be known, only
            // decisions may still be made.
            if (this.PreviewMode && !this._triggerManager.CurrentDamagePreviewResult.IsResultKnowable && !(action is MakeDecisionAction))
            {
                Log.Debug("While in preview mode, a decision made the result unknowable.");
                return false;
            }
            // A non-null result names the in-play card controller that vetoed the action.
            CardController cardController = AskAllCardControllersInPlay((CardController cc) => cc.AskIfActionCanBePerformed(action), true);
            if (cardController != null)
            {
                Log.Debug("Cannot perform action, as a card controller is preventing it: " + cardController.Card.Title);
                return false;
            }
            return true;
        }
    }
}
