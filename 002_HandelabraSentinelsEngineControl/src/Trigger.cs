/*
 * Defines a trigger that watches for game actions of type T and runs a response coroutine when its
 * criteria accept one. DoesMatchTypeAndCriteria checks the type and evaluates the criteria while
 * the source card's associated card sources are attached. ActionPerformed repeats that check, then
 * attaches the sources together with the trigger itself, runs the response, and detaches them
 * again. Out-of-play triggers get an inhibitor exception for their card controller only while the
 * response runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class Trigger<T> : ITrigger where T : GameAction
    {
        #region Private Fields

        /// <summary>
        /// Triggers linked through AddAssociatedTrigger; the list only grows and is exposed through
        /// AssociatedTriggers.
        /// </summary>
        List<ITrigger> _associatedTriggers;

        #endregion

        #region Constructor

        public Trigger(GameController gameController, Func<T, bool> criteria, Func<T, IEnumerator> response,
            IEnumerable<TriggerType> types, TriggerTiming timing, CardSource cardSource, IEnumerable<ActionDescription> actionDescriptions = null, bool isConditional = false, bool requireActionSuccess = true, bool? isActionOptional = null,
            bool outOfPlayTrigger= false, bool? orderMatters = null, TriggerPriority? priority = null)
        {
            GameController = gameController;
            Criteria = criteria;
            Response = response;
            Types = types;
            Timing = timing;
            CardSource = cardSource;
            IsConditionalOnSimilar = isConditional;
            RequireActionSuccess = requireActionSuccess;
            ActionDescriptions = actionDescriptions;
            IsActionOptional = isActionOptional;
            // Each new trigger, clones included, takes the next index from TriggerManager.
            Index = TriggerManager.GetNextTriggerIndex();
            IsOutOfPlayTrigger = outOfPlayTrigger;
            OrderMatters = orderMatters;
            Priority = priority;
            _associatedTriggers = new List<ITrigger>();
        }


        #endregion

        #region ITrigger Members

        public Type ActionType
        {
            get { return typeof(T); }
        }

        public CardSource CardSource { get; set; }

        public Func<T, bool> Criteria { get; set; }

        public GameController GameController { get; private set; }

        public bool IsConditionalOnSimilar { get; set; }

        public bool IsStatusEffect
        {
            get
            {
                return StatusEffect != null;
            }
        }

        public StatusEffect StatusEffect { get; set; }

        public Func<T, IEnumerator> Response { get; private set; }

        /// <summary>
        /// Falls back to the literal "GameController" when the trigger has no card source.
        /// </summary>
        public string SourceString
        {
            get
            {
                if (CardSource == null)
                {
                    return "GameController";
                }
                else
                {
                    return CardSource.Card.Title;
                }
            }
        }

        public TriggerTiming Timing { get; private set; }

        public IEnumerable<TriggerType> Types { get; protected set; }
        public IEnumerable<ActionDescription> ActionDescriptions { get; private set; }
        public bool UseUnityCoroutines { get { return GameController.UseUnityCoroutines; } }
        public bool RequireActionSuccess { get; private set; }
        public bool? IsActionOptional { get; private set; }
        public int Index { get; private set; }
        public bool IsOutOfPlayTrigger { get; private set; }
        public bool? OrderMatters { get; private set; }
        public TriggerPriority? Priority { get; private set; }
        public IEnumerable<ITrigger> AssociatedTriggers
        {
            get
            {
                return _associatedTriggers;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: match, attach sources and trigger, grant the out-of-play
        /// exception, run the response, withdraw the exception, mark a self-destruct trigger
        /// resolved, and detach. A null response is logged as an error, but the cleanup steps still
        /// run.
        /// </summary>
        public IEnumerator ActionPerformed(GameAction action)
        {
            // We don't recheck triggerType, it should have been done once at the action's origin
            if (DoesMatchTypeAndCriteria(action))
            {
                AttachAssociatedCardSources(true);
                if (IsOutOfPlayTrigger)
                {
                    // The exception accepts every action and is removed right after the response.
                    // CardSource must be non-null for out-of-play triggers, since its controller
                    // is read here.
                    GameController.AddInhibitorException(CardSource.CardController, ga => true);
                }

                // The cast cannot fail because DoesMatchTypeAndCriteria has just confirmed the
                // action is a T.
                IEnumerator responseEnumerator = Response((T)action);
                if (responseEnumerator != null)
                {
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(responseEnumerator);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(responseEnumerator);
                        yield return null;
                    }
                }
                else
                {
                    Log.Error("Trigger.ActionPerformed: response enumerator is null for action: " + action + "(Trigger: " + this.ToString() + ")");
                }

                if (IsOutOfPlayTrigger)
                {
                    GameController.RemoveInhibitorException(CardSource.CardController);
                }

                // Set after the response, so the trigger counts as resolved only once its effect
                // has run.
                if (this is SelfDestructTrigger)
                {
                    (this as SelfDestructTrigger).HasResolved = true;
                }

                UnattachAssociatedCardSources(true);
            }
        }

        /// <summary>
        /// Orders triggers by GetHashCode alone, not by Index or Priority; two distinct triggers
        /// with equal hash codes compare as 0.
        /// </summary>
        public int CompareTo(ITrigger otherTrigger)
        {
            if (this.GetHashCode() == otherTrigger.GetHashCode())
            {
                return 0;
            }

            if (this.GetHashCode() < otherTrigger.GetHashCode())
            {
                return -1;
            }

            return 1;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The type test comes first, so Criteria only ever sees a T. The sources are attached
        /// without the trigger itself during the check and detached before returning.
        /// </summary>
        public virtual bool DoesMatchTypeAndCriteria(GameAction action)
        {
            bool doesMatch = action is T;
            if (doesMatch)
            {
                AttachAssociatedCardSources(false);
                doesMatch &= CheckActionAgainstCriteria((T)action);
                UnattachAssociatedCardSources(false);
            }

            return doesMatch;
        }

        protected virtual bool CheckActionAgainstCriteria(T action)
        {
            return Criteria(action);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Associated sources whose card is in play with game text get the Trigger limitation
        /// before being added to the controller. The source card's controller gets the same
        /// limitation when its card is in play. Nothing happens without a card source and
        /// controller.
        /// </summary>
        protected void AttachAssociatedCardSources(bool attachTriggerToo)
        {
            if (CardSource != null && CardSource.CardController != null)
            {
                var associatedSources = CardSource.AssociatedCardSources;
                foreach(var associatedSource in associatedSources)
                {
                    if (associatedSource.CardController.CardWithoutReplacements.IsInPlayAndHasGameText)
                    {
                        associatedSource.SourceLimitation = CardSource.Limitation.Trigger;
                    }
                }

                CardSource.CardController.AddAssociatedCardSources(associatedSources);

                if (CardSource.CardController.CardWithoutReplacements.IsInPlayAndHasGameText)
                {
                    CardSource.CardController.SetCardSourceLimitation(this, CardSource.Limitation.Trigger);
                }

                if (attachTriggerToo)
                {
                    CardSource.CardController.AddAssociatedTrigger(this);
                }
            }
        }

        /// <summary>
        /// Reverses the attach step. The removals run whether or not the attach step added
        /// anything, for example a limitation skipped because the card was out of play.
        /// </summary>
        protected void UnattachAssociatedCardSources(bool removeTriggerToo)
        {
            if (CardSource != null && CardSource.CardController != null)
            {
                CardSource.CardController.RemoveAssociatedCardSources(CardSource.AssociatedCardSources);
                CardSource.CardController.RemoveCardSourceLimitation(this);

                if (removeTriggerToo)
                {
                    CardSource.CardController.RemoveAssociatedTrigger(this);
                }
            }
        }

        #endregion

        public override string ToString()
        {
            string isOOP = IsOutOfPlayTrigger ? "[Out of Play]" : "";
            string prioritty = Priority != null ? ("[Priority:" + Priority.Value + "]") : "";
            return string.Format("({0}): {1} => {2} {3} {4}", SourceString, ActionType.Name, Types.ToCommaList(), isOOP, prioritty);
        }

        /// <summary>
        /// Copies the criteria, response and settings and clones the card source, so CardSource
        /// must be non-null. Out-of-play status, OrderMatters, Priority, StatusEffect and
        /// associated triggers are not passed on, so the clone gets their defaults and a new Index.
        /// </summary>
        public virtual object Clone()
        {
            return new Trigger<T>(GameController, Criteria, Response, Types, Timing, (CardSource)CardSource.Clone(), ActionDescriptions, IsConditionalOnSimilar, RequireActionSuccess, IsActionOptional);
        }

        public void AddAssociatedTrigger(ITrigger trigger)
        {
            _associatedTriggers.Add(trigger);
        }
    }
}
