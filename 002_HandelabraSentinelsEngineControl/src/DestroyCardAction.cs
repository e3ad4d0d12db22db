/*
 * Destroys one card in two phases. DoActionOnSuccess marks the card as being destroyed, saves its
 * hit points, runs its before-destroy actions and records the destruction in the journal.
 * RunAfterActionAndAfterTriggers then moves the card to a destination that defaults to its owner's
 * trash, restores its HP, clears the being-destroyed flag and runs the after-destroyed actions.
 * The card loses its triggers and is inhibited in the first phase when it has no when-destroyed
 * triggers, and otherwise in the second. Callers choose the destination with
 * SetPostDestroyDestination and add extra follow-up work with AddAfterDestroyedAction before the
 * second phase runs. Each nested coroutine is either started through the controller or run to
 * completion at once, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class DestroyCardAction : GameAction
    {
        /// <summary>
        /// This is one half of PostDestroyDestinationCanBeChanged. SetPostDestroyDestination
        /// overwrites it with its own argument, which defaults to false, so the first accepted call
        /// locks the destination unless the caller passes true.
        /// </summary>
        private bool canChangeDestination = true;
        /// <summary>
        /// While this is null, ShouldSetPostDestroyDestinationToTrash picks the owner's trash
        /// unless PreventMoveToTrash is set. The journal gets whatever value this holds when
        /// DoActionOnSuccess runs.
        /// </summary>
        private Location postDestroyDestination;
        /// <summary>
        /// This field and the four after it hold the options from SetPostDestroyDestination and are
        /// passed to GameController.MoveCard when the card is moved.
        /// </summary>
        private bool postDestroyDestinationToBottom;
        private bool postDestroyDestinationShowMessage;
        private CardSource postDestroyDestinationCardSource;
        private bool postDestroyDestinationFlipFaceDown;
        private IEnumerable<IDecision> postDestroyDestinationDecisionSources;
        /// <summary>
        /// Keys are the follow-up coroutines and values are the controllers exempted from
        /// inhibition while that coroutine runs. Dictionary.Add throws if the same delegate is
        /// added twice.
        /// </summary>
        private Dictionary<Func<IEnumerator>, CardController> _afterDestroyedActions = new Dictionary<Func<IEnumerator>, CardController>();

        /// <summary>
        /// CardSource is not set here, so DoesFirstCardAffectSecondCard returns false for actions
        /// built this way, and the "destroys itself" message cannot appear.
        /// </summary>
        public DestroyCardAction(GameController gameController, CardController target, string overrideOutput, GameAction actionSource, Card responsibleCard)
            : base(gameController)
        {
            CardToDestroy = target;
            OverrideOutput = overrideOutput;
            WasCardDestroyed = false;
            ActionSource = actionSource;
            ResponsibleCard = responsibleCard;
        }

        /// <summary>
        /// Sets CardSource after the base setup, which enables the self-destruction message and the
        /// card-affects-card check.
        /// </summary>
        public DestroyCardAction(CardSource cardSource, CardController target, string overrideOutput, GameAction actionSource, Card responsibleCard)
            : this(cardSource.GameController, target, overrideOutput, actionSource, responsibleCard)
        {
            CardSource = cardSource;
        }

        public CardController CardToDestroy { get; private set; }

        public string OverrideOutput { get; private set; }

        /// <summary>
        /// Returns the live dictionary, so entries added here directly run the same way as those
        /// added through AddAfterDestroyedAction.
        /// </summary>
        public Dictionary<Func<IEnumerator>, CardController> AfterDestroyedActions
        {
            get
            {
                return _afterDestroyedActions;
            }
        }

        /// <summary>
        /// This is true only while the flag allows it and the destination is not OutOfGame. For
        /// example, once OutOfGame is set, setting the flag back to true still leaves this false.
        /// </summary>
        public bool PostDestroyDestinationCanBeChanged
        {
            get
            {
                return this.canChangeDestination && (this.postDestroyDestination == null || this.postDestroyDestination.Name != LocationName.OutOfGame);
            }
            set
            {
                canChangeDestination = value;
            }
        }

        /// <summary>
        /// When true, a null destination is not replaced with the trash and a trash destination is
        /// not moved to, so the card stays where it is.
        /// </summary>
        public bool PreventMoveToTrash { get; set; }

        public bool PreventRemoveTriggers { get; set; }

        public bool WasCardDestroyed { get; private set; }

        public GameAction ActionSource { get; private set; }

        /// <summary>
        /// This is set only if the card had hit points when destroyed, and the journal is told
        /// whether it did.
        /// </summary>
        public int? HitPointsOfCardBeforeItWasDestroyed { get; private set; }

        public Card ResponsibleCard { get; private set; }

        public override string ToString()
        {
            return string.Format("[DestroyCardAction: Source={0}, CardToDestroy={1}]", SourceString, CardToDestroy.Card.Title);
        }

        /// <summary>
        /// If CanBeDestroyed is false, only DestroyAttempted runs. WasCardDestroyed then stays
        /// false, so the after phase does nothing.
        /// </summary>
        protected override IEnumerator DoActionOnSuccess()
        {
            if (CardToDestroy.CanBeDestroyed)
            {
                // This stays true until the after phase has moved the card and restored its HP.
                CardToDestroy.IsBeingDestroyed = true;
                WasCardDestroyed = true;
                // The card without replacements is used for the HP snapshot, the journal and,
                // later, the move.
                Card card = CardToDestroy.CardWithoutReplacements;
                if (card.HitPoints.HasValue)
                {
                    HitPointsOfCardBeforeItWasDestroyed = card.HitPoints.Value;
                }

                // Before-destroy actions run before the journal entry and before any trigger
                // removal, so the card's triggers still exist at that point.
                IEnumerator e = CardToDestroy.PerformBeforeDestroyActions(this);
                // With Unity coroutines the work is handed to the controller. Otherwise it runs
                // fully here and a single null is yielded.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }

                // Output is hidden only when the owner is known to be out of the game. A null
                // IsInGame leaves ShowOutput as it is.
                if (CardToDestroy.Card.Owner.IsInGame.HasValue)
                {
                    if (!CardToDestroy.Card.Owner.IsInGame.Value)
                    {
                        ShowOutput = false;
                    }
                }

                Card sourceCard = null;
                if (CardSource != null)
                {
                    sourceCard = CardSource.Card;
                }
                DealDamageJournalEntry damageEntry = null;
                // When a damage action caused the destruction, the journal also gets that damage.
                // Its source is a card or a turn taker, and the other side is left null.
                if (ActionSource != null && ActionSource is DealDamageAction)
                {
                    DealDamageAction dealDamage = ActionSource as DealDamageAction;
                    Card damSource = null;
                    TurnTaker damSourceTurnTaker = null;
                    if (dealDamage.DamageSource.IsCard)
                    {
                        damSource = dealDamage.DamageSource.Card;
                    }
                    if (dealDamage.DamageSource.IsTurnTaker)
                    {
                        damSourceTurnTaker = dealDamage.DamageSource.TurnTaker;
                    }
                    damageEntry = new DealDamageJournalEntry(GameController.Game.Journal, damSource, dealDamage.Target, dealDamage.Amount, dealDamage.DamageType, dealDamage.CardSource.Card, dealDamage.NumberOfTimesRedirected, damSourceTurnTaker);
                }
                GameController.Game.Journal.RecordDestroyCard(sourceCard, card, card.Location, postDestroyDestination, HitPointsOfCardBeforeItWasDestroyed.HasValue, damageEntry, ResponsibleCard);
                // A card with when-destroyed triggers keeps them through this phase, so logging
                // and inhibition wait for RunAfterActionAndAfterTriggers. Otherwise both happen
                // now.
                if (!CardToDestroy.HasWhenDestroyedTriggers)
                {
                    // A null ShowOutput counts as showing.
                    if (CardSource != null && CardSource.CardController == CardToDestroy && ShowOutput.GetValueOrDefault(true))
                    {
                        Log.Debug(LogName.ExecuteFlow, string.Format("{0} destroys itself!", SourceString));
                    }
                    else if (ShowOutput.GetValueOrDefault(true))
                    {
                        Log.Debug(LogName.ExecuteFlow, string.Format("{0} destroys {1}!", SourceString, card.Title));
                    }

                    InhibitCard();
                }
            }
            else
            {
                IEnumerator destroyAttemptE = CardToDestroy.DestroyAttempted(this);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyAttemptE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyAttemptE);
                    yield return null;
                }
            }
            yield return null;
        }

        public override IEnumerator RunAfterActionAndAfterTriggers()
        {
            Card card = CardToDestroy.CardWithoutReplacements;
            // Nothing happens unless the destruction went through, the game is not really over,
            // and the owner is in the game or its status is unknown.
            if (card.Owner.IsInGame.GetValueOrDefault(true) && !GameController.IsRealGameOver && WasCardDestroyed)
            {
                // If the card is already inhibited, for example by InhibitCard in the first phase,
                // the log and inhibition are not repeated.
                if (!GameController.IsInhibited(CardToDestroy, null))
                {
                    if (CardSource != null && CardSource.CardController == CardToDestroy && ShowOutput.GetValueOrDefault(true))
                    {
                        Log.Debug(LogName.ExecuteFlow, string.Format("{0} destroys itself!", SourceString));
                    }
                    else if (ShowOutput.GetValueOrDefault(true))
                    {
                        Log.Debug(LogName.ExecuteFlow, string.Format("{0} destroys {1}!", SourceString, card.Title));
                    }

                    InhibitCard();
                }

                if (ShouldSetPostDestroyDestinationToTrash())
                {
                    postDestroyDestination = card.Owner.Trash;
                }

                if (postDestroyDestination != null)
                {
                    // PreventMoveToTrash blocks only trash destinations. For example, a card meant
                    // to go under a card that has left play is redirected to the trash, and with
                    // PreventMoveToTrash set it then stays where it is.
                    if (!postDestroyDestination.IsTrash || !PreventMoveToTrash)
                    {
                        IEnumerator move = GameController.MoveCard(null, card, postDestroyDestination, postDestroyDestinationToBottom, false, true, null, postDestroyDestinationShowMessage, postDestroyDestinationDecisionSources, null, null, false, postDestroyDestinationFlipFaceDown, this, false, true, postDestroyDestinationCardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(move);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(move);
                            yield return null;
                        }
                    }
                }

                if (card.MaximumHitPoints != null)
                {
                    // Restore the card to full hp
                    card.RestoreHPToMaximum();
                }

                // Then allow it to be destroyed next time.
                CardToDestroy.IsBeingDestroyed = false;
                // The card gets an inhibitor exception that accepts every action, so its own
                // after-destroyed actions can run although it is inhibited. The exception is
                // removed and the destroy actions are cleared afterwards.
                if (CardToDestroy.HasAfterDestroyedActions)
                {
                    GameController.AddInhibitorException(CardToDestroy, (GameAction d) => true);
                    IEnumerator e = CardToDestroy.PerformAfterDestroyedActions(this);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    GameController.RemoveInhibitorException(CardToDestroy);

                    CardToDestroy.RemoveDestroyActions();
                }

                // Added actions run in the order the dictionary enumerates them. Each one's
                // controller, if any, is exempted from inhibition only for the length of that action.
                foreach (Func<IEnumerator> afterDestroyedAction in _afterDestroyedActions.Keys)
                {
                    if (_afterDestroyedActions[afterDestroyedAction] != null)
                    {
                        GameController.AddInhibitorException(_afterDestroyedActions[afterDestroyedAction], (GameAction d) => true);
                    }
                    // Each delegate is called only here, so its work starts after the move and the
                    // HP restore.
                    IEnumerator e = afterDestroyedAction();
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(e);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    if (_afterDestroyedActions[afterDestroyedAction] != null)
                    {
                        GameController.RemoveInhibitorException(_afterDestroyedActions[afterDestroyedAction]);
                    }
                }
            }
        }

        /// <summary>
        /// Character cards lose their triggers, unless PreventRemoveTriggers is set, but are never
        /// added as inhibitors.
        /// </summary>
        private void InhibitCard()
        {
            if (!this.PreventRemoveTriggers)
            {
                CardToDestroy.RemoveAllTriggersAndRemoveFromLists();
            }

            if (!(CardToDestroy is CharacterCardController))
            {
                GameController.AddInhibitor(CardToDestroy);
            }
        }

        /// <summary>
        /// Without a CardSource this returns false rather than null.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            if (CardSource != null)
            {
                return first(CardSource.Card) && second(CardToDestroy.CardWithoutReplacements);
            }

            return false;
        }

        /// <summary>
        /// Calls are silently ignored once the destination is locked. For example, a first call
        /// with the default postDestroyDestinationCanBeChanged of false locks it, and any second
        /// call does nothing.
        /// </summary>
        public void SetPostDestroyDestination(Location destination, bool toBottom = false, IEnumerable<IDecision> decisionSources = null, bool showMessage = false, bool postDestroyDestinationCanBeChanged = false, bool flipFaceDown = false, CardSource cardSource = null)
        {
            if (PostDestroyDestinationCanBeChanged)
            {
                postDestroyDestination = destination;
                postDestroyDestinationToBottom = toBottom;
                postDestroyDestinationDecisionSources = decisionSources;
                postDestroyDestinationShowMessage = showMessage;
                postDestroyDestinationCardSource = cardSource;
                postDestroyDestinationFlipFaceDown = flipFaceDown;
                PostDestroyDestinationCanBeChanged = postDestroyDestinationCanBeChanged;
            }
        }

        /// <summary>
        /// cardSource may be null, and then no inhibitor exception is added around the action.
        /// </summary>
        public void AddAfterDestroyedAction(Func<IEnumerator> action, CardController cardSource)
        {
            _afterDestroyedActions.Add(action, cardSource);
        }

        /// <summary>
        /// With a null destination, the result is true unless PreventMoveToTrash is set. With a
        /// destination under, next to or below a card, the result is true exactly when that card is
        /// no longer in play with game text, whatever PreventMoveToTrash says. Any other
        /// destination gives false.
        /// </summary>
        private bool ShouldSetPostDestroyDestinationToTrash()
        {
            bool computedBoolean = !PreventMoveToTrash && this.postDestroyDestination == null;

            if (!computedBoolean && this.postDestroyDestination != null)
            {
                // If the destination is under, next to, or below a card, the card only goes
                // there while that card is in play and has game text; otherwise it is sent
                // to its owner's trash.
                if (this.postDestroyDestination.IsUnderCard || this.postDestroyDestination.IsNextToCard || this.postDestroyDestination.IsBelowCard)
                {
                    computedBoolean = !this.postDestroyDestination.OwnerCard.IsInPlayAndHasGameText;
                }
            }

            return computedBoolean;
        }
    }
}
