/*
 * Shared state and defaults for every player decision. That state covers the game controller, the
 * deciding hero's controller, the card source, the game action, associated cards and damage info.
 * It also covers the flags that track skipping, auto-deciding, cancellation and completion.
 * Subclasses must supply Index and ChooseIndex, and they override Completed to say when a choice
 * has been made. Skip and AutoDecide only set flags; the choosing itself is done elsewhere.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller.Achievements;

namespace Handelabra.Sentinels.Engine.Controller
{
    public abstract class DecisionBase : IDecision
    {

        public DecisionBase(GameController gameController, HeroTurnTakerController heroController, CardSource cardSource = null, string overrideIdentifier = null, GameAction gameAction = null, IEnumerable<Card> associatedCards = null, IEnumerable<DealDamageAction> dealDamageInfo = null)
        {
            GameController = gameController;
            HeroTurnTakerController = heroController;
            CardSource = cardSource;

            IsOptional = false;   //Don't allow optional by default, override to change.
            GameAction = gameAction;

            // In preview mode no identifier is assigned and the game's decision counter is not
            // advanced, so DecisionIdentifier stays null.
            if (!gameController.PreviewMode)
            {
                if(overrideIdentifier != null)
                {
                    DecisionIdentifier = overrideIdentifier;
                } else
                {
                    // Takes the next number from the game so that each non-preview decision gets
                    // its own identifier unless an override is supplied.
                    DecisionIdentifier = gameController.Game.GetNextDecisionIdentifier().ToString();
                }
            }

            AssociatedCards = associatedCards;
            // Related decisions are cancelled by default; callers switch this off through the
            // setter.
            CancelRelatedDecisions = true;

            DealDamageInfo = dealDamageInfo;
        }

        public virtual bool AllowAutoDecide
        {
            get; set;
        }

        public virtual CardSource CardSource { get;
            private set;
        }
        public virtual bool Completed
        {
            get
            {
                // The base never reports completion; subclasses decide when a choice is made.
                return false;
            }
        }

        public string DecisionIdentifier
        {
            get; private set;
        }

        public HeroTurnTaker DecisionMaker
        {
            get
            {
                // Null when the decision has no hero controller, for example one not tied to a
                // hero.
                return HeroTurnTakerController == null ? null : HeroTurnTakerController.HeroTurnTaker;
            }
        }

        public GameAction GameAction
        {
            get; private set;
        }

        public GameController GameController
        {
            get; protected set;
        }

        public virtual HeroTurnTakerController HeroTurnTakerController { get; private set; }

        public virtual bool IsOptional { get; protected set; }

        public virtual bool PendingConsequences {
            get; set;
        }

        public abstract int? Index { get; }

        public virtual SelectionType SelectionType { get; protected set; }

        public int? SelectionTypeOrdinal { get; set; }

        public virtual TurnTaker SelectedTurnTaker { get; set; }

        public virtual Card SelectedCard { get; set; }

        public virtual int? SequenceIndex { get; set; }

        public virtual bool WasCancelled
        {
            get; set;
        }

        public virtual bool CancelRelatedDecisions
        {
            get; set;
        }

        public bool Skipped
        {
            get; private set;
        }

        public bool AutoDecided
        {
            get; private set;
        }
        
        /// <summary>
        /// Only records that the decision was auto-decided, and only when AllowAutoDecide is true;
        /// no choice is made here.
        /// </summary>
        public virtual void AutoDecide()
        {
            if(AllowAutoDecide)
            {
                AutoDecided = true;

            }
        }

        public bool FinishedSelecting
        {
            get; set;
        }

        /// <summary>
        /// Sets FinishedSelecting as well, so subclasses whose Completed reads that flag treat a
        /// skipped decision as done.
        /// </summary>
        public virtual void Skip()
        {
            this.Skipped = true;
            FinishedSelecting = true;
        }

        public abstract void ChooseIndex(int index);

        public Func<string> ExtraInfo
        {
            get;
            set;
        }

        public IEnumerable<DealDamageAction> DealDamageInfo
        {
            get;
            set;
        }

        public IEnumerable<Card> AssociatedCards
        {
            get;
            private set;
        }

        /// <summary>
        /// Strips every occurrence of "Decision" from the type name. For an ActivateAbilityDecision
        /// with identifier 7 this gives "[ActivateAbility/ActivateAbility D7 Name]". The trailing
        /// space and name are omitted when there is no hero controller.
        /// </summary>
        public virtual string ToStringForMultiplayerDebugging()
        {
            var turnTakerString = HeroTurnTakerController == null ? "" : " " + HeroTurnTakerController.Name;
            return string.Format("[{0}/{1} D{2}{3}]",
                GetType().Name.Replace("Decision", ""),
                SelectionType,
                DecisionIdentifier,
                turnTakerString
            );
        }

        /// <summary>
        /// Null means this decision gives no answer; subclasses may override it.
        /// </summary>
        public virtual bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            return null;
        }

        /// <summary>
        /// True for exactly three selection types that redirect damage.
        /// </summary>
        public bool IsRedirectDecision
        {
            get
            {
                return SelectionType == SelectionType.RedirectDamage || SelectionType == SelectionType.RemoveTokensAndRedirectDamage || SelectionType == SelectionType.DiscardCardToRedirectToCardSource;
            }
        }
    }
}
