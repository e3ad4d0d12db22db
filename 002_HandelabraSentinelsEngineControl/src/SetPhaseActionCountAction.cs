/*
 * Sets a turn phase's base action count to a fixed amount, to null, or to the number of cards
 * matching a criteria. The criteria itself is also stored on the phase. AmountToSet counts the
 * matching cards each time it is read, with no caching. IsRedundant reports true when the phase
 * already holds the same criteria and root count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SetPhaseActionCountAction : GameAction
    {
        #region Constructors

        public SetPhaseActionCountAction(GameController gameController, TurnPhase turnPhase, int? amount)
            : base(gameController)
        {
            this.TurnPhase = turnPhase;
            this.AmountToSet = amount;
        }

        public SetPhaseActionCountAction(CardSource cardSource, TurnPhase turnPhase, int? amount)
            : this(cardSource.GameController, turnPhase, amount)
        {
            this.CardSource = cardSource;
        }

        public SetPhaseActionCountAction(GameController gameController, TurnPhase turnPhase, CardCriteria cardCriteria)
            : base(gameController)
        {
            this.TurnPhase = turnPhase;
            this.AmountBasedOnCardCriteria = cardCriteria;
        }

        public SetPhaseActionCountAction(CardSource cardSource, TurnPhase turnPhase, CardCriteria cardCriteria)
            : this(cardSource.GameController, turnPhase, cardCriteria)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Only used when no criteria is set. The criteria constructors never assign it, so in that
        /// case it stays null.
        /// </summary>
        private int? _amount;

        /// <summary>
        /// A criteria takes precedence over any fixed amount. Example: with three matching cards
        /// found by FindCardsWhere (second argument true), this returns 3 whatever _amount holds.
        /// </summary>
        public int? AmountToSet
        {
            get
            {
                if (AmountBasedOnCardCriteria != null)
                {
                    return this.GameController.FindCardsWhere(AmountBasedOnCardCriteria.GetExpression(), true).Count();
                }
                return _amount;
            }
            private set
            {
                _amount = value;
            }
        }

        public CardCriteria AmountBasedOnCardCriteria { get; set; }
        public TurnPhase TurnPhase { get; set; }

        #endregion

        #region Implementation
        protected override IEnumerator DoActionOnSuccess()
        {

            // A null criteria clears any earlier override on the phase. The count assigned next is
            // taken at this moment.
            TurnPhase.OverrideBaseCountWithNumberOfMatchingCards = AmountBasedOnCardCriteria;
            TurnPhase.PhaseActionCountRoot = AmountToSet;

            // A null amount is logged as the phase action being prevented. This call passes no
            // LogName, unlike the other branch.
            if (!AmountToSet.HasValue)
            {
                Log.Debug(string.Format("{0} prevented the phase action of {1}'s {2} phase.", SourceString, TurnPhase.TurnTaker.Name, TurnPhase.Phase));
            }
            else
            {
                Log.Debug(LogName.Game, string.Format("{0} sets the action count of {1} to {2}.", SourceString, TurnPhase.Phase, AmountToSet));
            }
            yield return null;

        }

        #endregion
        /// <summary>
        /// Both values are compared with ==, and the count is recomputed during the check. Example:
        /// a phase with root 2 and the same criteria, with two matching cards, is redundant; a
        /// third matching card makes the action not redundant.
        /// </summary>
        public override bool IsRedundant
        {
            get
            {
                if (TurnPhase.OverrideBaseCountWithNumberOfMatchingCards == AmountBasedOnCardCriteria
                    && TurnPhase.PhaseActionCountRoot == AmountToSet)
                {
                    return true;

                }
                return base.IsRedundant;
            }
        }
    }
}
