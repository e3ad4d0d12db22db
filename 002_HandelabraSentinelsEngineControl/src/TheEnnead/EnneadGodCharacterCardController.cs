/*
 * Shared base for the Ennead god character cards. Subclasses register symbol actions with
 * AddSymbolAction. On the face-up side each action gets a trigger that runs it after a card with
 * one of its keywords goes to this turn taker's trash, once per turn per action. A destroy attempt
 * flips the card instead, and just before the flip it stops being a target. The flipped side takes
 * an incapacitated trigger from the subclass and cannot deal damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public abstract class EnneadGodCharacterCardController : VillainCharacterCardController
    {
        /// <summary>
        /// Symbol keywords used by the trash triggers; the instructions card tests the same
        /// literals.
        /// </summary>
        public const string Ankh = "{ankh}";
        public const string Sun = "{sun}";
        public const string Elements = "{elements}";

        /// <summary>
        /// Index is the registration position and keys the per-turn flag, and Action builds the
        /// coroutine to run.
        /// </summary>
        protected struct SymbolAction
        {
            public int Index;
            public IEnumerable<string> Keywords;
            public Func<IEnumerator> Action;
            public List<TriggerType> TriggerTypes;

            public SymbolAction(int index, IEnumerable<string> keywords, Func<IEnumerator> action, IEnumerable<TriggerType> triggerTypes)
            {
                Index = index;
                Keywords = keywords;
                Action = action;
                TriggerTypes = new List<TriggerType>(triggerTypes);
            }
        }

        #region Properties

        public override bool CanBeDestroyed
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Only actions added before AddSideTriggers runs get a trigger, since the loop reads this
        /// list at that moment.
        /// </summary>
        private List<SymbolAction> _symbolActions;

        #endregion

        public EnneadGodCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            _symbolActions = new List<SymbolAction>();
        }


        protected void AddSymbolAction(IEnumerable<string> keywords, Func<IEnumerator> action, TriggerType triggerType, TriggerType symbolTriggerType)
        {
            AddSymbolAction(keywords, action, new TriggerType[] { triggerType, symbolTriggerType });
        }

        protected void AddSymbolAction(IEnumerable<string> keywords, Func<IEnumerator> action, IEnumerable<TriggerType> triggerTypes)
        {
            // Index is the count before adding, so actions are numbered 0, 1, 2 in order and each
            // has its own flag.
            _symbolActions.Add(new SymbolAction(_symbolActions.Count(), keywords, action, triggerTypes));
        }

        public override void AddSideTriggers()
        {
            if(!Card.IsFlipped)
            {
                // if a card containing any required keywords is moved to trash in normal mode, perform special behaviours
                foreach (SymbolAction symbolAction in _symbolActions)
                {
                    // Fires after a move into this turn taker's trash, when this action's flag is
                    // unset this turn and the moved card has any listed keyword, even under a card
                    // or face down. For example, a second matching card trashed in the same turn
                    // does nothing.
                    AddSideTrigger(AddTrigger((MoveCardAction m) => m.Destination == TurnTaker.Trash && !HasBeenSetToTrueThisTurn("CardPutInTrash" + symbolAction.Index) && symbolAction.Keywords.Any(k => GameController.DoesCardContainKeyword(m.CardToMove, k, evenIfUnderCard: true, evenIfFaceDown: true)), 
                        (MoveCardAction m) => SymbolicAction(symbolAction),
                            symbolAction.TriggerTypes,
                            TriggerTiming.After));
                }
            }
            else
            {
                AddSideTrigger(AddIncapacitatedTrigger());

                // When this card is incapacitated it is unable to deal damage
                AddSideTrigger(AddCannotDealDamageTrigger((Card c) => c == Card));
            }
        }

        protected abstract ITrigger AddIncapacitatedTrigger();



        /// <summary>
        /// The flip source falls back from the flip's own card source to its action source's, and
        /// then to this card's own source, before being passed to RemoveTarget.
        /// </summary>
        public override IEnumerator BeforeFlipCardImmediateResponse(FlipCardAction flip)
        {
            CardSource flipSource = flip.CardSource;
            if(flipSource == null && flip.ActionSource != null)
            {
                flipSource = flip.ActionSource.CardSource;
            }

            if(flipSource == null)
            {
                flipSource = GetCardSource();
            }
            
            IEnumerator coroutine = GameController.RemoveTarget(Card, flipSource);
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

        // Flip instead of being destroyed
        public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
            // The destroy action's source is passed on so the pre-flip step can recover it, and
            // output for the flip is hidden.
            FlipCardAction flip = new FlipCardAction(GameController, this, false, false, destroyCard.ActionSource) { ShowOutput = false };

            IEnumerator doActionRoutine = base.DoAction(flip);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(doActionRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(doActionRoutine);
                yield return null;
            }
        }

        // Perform a symbol action, only once per turn
        private IEnumerator SymbolicAction(SymbolAction symbolAction)
        {
            // The flag is set before the action runs, so a matching card trashed by the action
            // itself finds it already set in the same turn.
            SetCardPropertyToTrueIfRealAction("CardPutInTrash" + symbolAction.Index);

            IEnumerator actionCoroutine = symbolAction.Action();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(actionCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(actionCoroutine);
                yield return null;
            }
        }
    }
}
