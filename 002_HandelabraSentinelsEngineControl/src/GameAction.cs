/*
 * Abstract base for engine actions: the constructors fill in defaults, give each instance a
 * sequential ActionIdentifier from a static counter, and take a snapshot of the villain character
 * card identifiers, while subclasses supply the real work in DoActionOnSuccess. DoAction is the
 * entry point: a pretend action runs DoPretendAction, a real successful one records the latest
 * trigger index and then runs DoActionOnSuccess, and a real unsuccessful one does nothing.
 * Subclasses may also override the hooks that run before and after triggers, and the affects
 * queries, whose base answer is null. Nested coroutines go through StartCoroutine when Unity
 * coroutines are on, else through ExhaustCoroutine followed by one null step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class GameAction
    {
        /// <summary>
        /// Shared by all GameAction instances and post-incremented by each constructor, so if it
        /// holds 7 the new action gets identifier 7 and the counter becomes 8.
        /// </summary>
        public static int TotalNumberOfActions;

        public GameAction(GameController gameController)
        {
            this.GameController = gameController;
            this.IsSuccessful = true;
            this.IsPretend = false;
            this.InstanceIdentifier = Guid.NewGuid();
            this.ActionIdentifier = TotalNumberOfActions++;
            this.AllowTriggersToRespond = true;
            // Captured when the action is built into a new list, so later changes to the villain
            // turn takers' character cards do not show up here.
            this.VillainCharacterIdentifiers = this.GameController.Game.VillainTurnTakers.SelectMany((TurnTaker tt) => tt.CharacterCards.Select((Card c) => c.Identifier)).ToList();
            this.CanBeCancelled = true;
        }

        /// <summary>
        /// Runs the GameController constructor first, then links the card source back to this
        /// action, so CardSource.GameAction points at the latest action built this way from that
        /// source.
        /// </summary>
        public GameAction(CardSource cardSource)
            : this(cardSource.GameController)
        {
            this.CardSource = cardSource;
            this.CardSource.GameAction = this;
        }

        /// <summary>
        /// A copy keeps the original's InstanceIdentifier, so both report the same Guid, but it
        /// draws a fresh ActionIdentifier from the counter.
        /// </summary>
        public GameAction(GameAction original)
        {
            this.GameController = original.GameController;
            this.CardSource = original.CardSource;
            this.IsSuccessful = original.IsSuccessful;
            this.IsPretend = original.IsPretend;
            this.InstanceIdentifier = original.InstanceIdentifier;
            this.ActionIdentifier = TotalNumberOfActions++;
            this.VillainCharacterIdentifiers = original.VillainCharacterIdentifiers;
            this.CanBeCancelled = original.CanBeCancelled;
        }

        public CardSource CardSource { get; protected set; }
        public GameController GameController { get; private set; }

        public Func<Engine.Model.Card, bool> IgnoreBlockers { get; set; }
        public Guid InstanceIdentifier { get; private set; }
        public bool IsPretend { get; set; }
        public bool IsSuccessful { get; set; }
        /// <summary>
        /// Log prefix: empty for a real action and "PRETEND: " for a pretend one.
        /// </summary>
        public string PretendString
        { 
            get
            {
                if (!this.IsPretend)
                {
                    return "";
                }
                return "PRETEND: ";
            }
        }
        public Func<ITrigger, bool> Responders { get; set; }
        /// <summary>
        /// Built from the source card's title, ignoring replacements, plus "'s " and the first body
        /// entry when IsInnatePower holds; for example, title T with first body line P gives "T's
        /// P". Without a CardSource it is "GameController".
        /// </summary>
        public string SourceString
        {
            get
            {
                if (this.CardSource != null)
                {
                    string sourceString = this.CardSource.CardController.CardWithoutReplacements.Title;
                    Card sourceCard = this.CardSource.CardController.CardWithoutReplacements;
                    if (IsInnatePower(sourceCard))
                    {
                        sourceString += "'s " + sourceCard.Definition.Body.FirstOrDefault();
                    }

                    return sourceString;
                }
                return "GameController";
            }
        }

        /// <summary>
        /// True only for a face-up hero character card with at least one body entry; Body is
        /// checked for null before Count, so a definition without a body returns false instead of
        /// throwing.
        /// </summary>
        protected virtual bool IsInnatePower(Card card)
        {
            return card.IsHeroCharacterCard && !card.IsFlipped
                && card.Definition.Body != null && card.Definition.Body.Count() > 0;
        }

        public bool UseUnityCoroutines { get { return this.GameController.UseUnityCoroutines; } }
        public virtual bool WillDrawCards { get { return false; } }

        public virtual bool IsRedundant { get { return false; } }

        /// <summary>
        /// A unique identifier automatically assigned when the action is created.
        /// </summary>
        public int ActionIdentifier { get; private set; }

        public bool? ShowOutput { get; set; }

        /// <summary>
        /// This is here so that we know which set of decision sources can be used for the result of this action
        /// </summary>
        public IEnumerable<IDecision> DecisionSources { get; set; }

        /// <summary>
        /// The source card controller's decision maker, or null when the action has no CardSource.
        /// </summary>
        public HeroTurnTakerController DecisionMaker
        {
            get
            {
                if (CardSource != null)
                {
                    return CardSource.CardController.DecisionMaker;
                }
                return null;
            }
        }

        // When the action occurs, so that those who respond to the action
        // only respond to triggers that were triggered before.
        public int? MostRecentTriggerIndexBeforeActionOccurred { get; private set; }

        public bool AllowTriggersToRespond { get; set; }
        public IEnumerable<string> VillainCharacterIdentifiers { get; private set; }
        public bool EvenIfPretendGameOver { get; protected set; }

        public bool IsDecisionAction
        {
            get
            {
                return (this is MakeDecisionAction || this is MakeDecisionsAction);
            }
        }

        /// <summary>
        /// Variable to track whether the action can be cancelled. This defaults to true.
        /// </summary>
        public bool CanBeCancelled { get; set; }

        /// <summary>
        /// IsPretend is checked before IsSuccessful, so a pretend action runs DoPretendAction even
        /// when IsSuccessful is false, and a real unsuccessful action yields nothing and leaves
        /// MostRecentTriggerIndexBeforeActionOccurred null.
        /// </summary>
        public IEnumerator DoAction()
        {
            if (IsPretend)
            {
                IEnumerator coroutine = DoPretendAction();
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else if (IsSuccessful)
            {
                // Recorded just before DoActionOnSuccess starts; this is the only place the
                // property is set.
                MostRecentTriggerIndexBeforeActionOccurred = GameController.GetMostRecentTriggerIndex();
                IEnumerator coroutine = DoActionOnSuccess();
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Only logs ToString: pretend actions go to the debug game-logic log and real ones to the
        /// game log.
        /// </summary>
        public virtual void InitiateAction()
        {
            if (IsPretend)
            {
                Log.Debug(LogName.DebugGameLogic, "Pretend Initiate Action: " + this.ToString());
            }
            else
            {
                Log.Debug(LogName.Game, "Initiate Action: " + this.ToString());
            }
        }

        protected abstract IEnumerator DoActionOnSuccess();

        /// <summary>
        /// The default pretend run only logs and changes no game state; MakeDecisionAction
        /// overrides it.
        /// </summary>
        protected virtual IEnumerator DoPretendAction()
        {
            Log.Debug(LogName.DebugGameLogic, "Pretend action: " + this.ToString());
            yield return null;
        }

        /// <summary>
        /// Run after a GameAction, before running triggers.
        /// </summary>
        public virtual IEnumerator RunAfterActionAndBeforeTriggers()
        {
            yield return null;
        }

        /// <summary>
        /// Run after a GameAction, after running triggers
        /// </summary>
        public virtual IEnumerator RunAfterActionAndAfterTriggers()
        {
            yield return null;
        }

        /// <summary>
        /// The base answer to both affects queries is null; MakeDecisionAction and MoveCardAction
        /// override the card version.
        /// </summary>
        public virtual bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            return null;
        }

        public virtual bool? DoesFirstTurnTakerAffectSecondTurnTaker(Func<TurnTaker, bool> first, Func<TurnTaker, bool> second)
        {
            return null;
        }
    }

}
