/*
 * Adds an amount to a turn phase's action-count modifier and logs the change. When no modifier
 * exists yet, the amount becomes the modifier. It also answers whether one turn taker affects
 * another, by testing the source card's owner and the phase's turn taker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class IncreasePhaseActionCountAction : GameAction
    {
        #region Constructors

        public IncreasePhaseActionCountAction(GameController gameController, TurnPhase turnPhase, int amount)
            : base(gameController)
        {
            this.TurnPhase = turnPhase;
            this.AmountToIncrease = amount;
        }

        public IncreasePhaseActionCountAction(CardSource cardSource, TurnPhase turnPhase, int amount)
            : this(cardSource.GameController, turnPhase, amount)
        {
            this.CardSource = cardSource;
        }

        #endregion

        #region Properties

        public int AmountToIncrease { get; set; }
        public TurnPhase TurnPhase { get; set; }

        #endregion

        #region Implementation
        protected override IEnumerator DoActionOnSuccess()
        {

            // A null modifier means none is set yet. Example: null with amount 1 gives 1, and a
            // second action with amount 1 gives 2. A negative amount lowers the sum.
            if (TurnPhase.PhaseActionCountModifiers != null)
            {
                TurnPhase.PhaseActionCountModifiers = TurnPhase.PhaseActionCountModifiers + AmountToIncrease;
            }
            else
            {
                TurnPhase.PhaseActionCountModifiers = AmountToIncrease;
            }
            Log.Debug(LogName.Game, string.Format("{0} increased the action count of {1} by {2}.", SourceString, TurnPhase.Phase, AmountToIncrease));
            yield return null;

        }

        /// <summary>
        /// Without a card source the answer is false, never null. With one, the first predicate is
        /// tested on the source card's owner and the second on the phase's turn taker, and both
        /// must hold.
        /// </summary>
        public override bool? DoesFirstTurnTakerAffectSecondTurnTaker(Func<TurnTaker, bool> first, Func<TurnTaker, bool> second)
        {
            if (CardSource != null)
            {
                return first(CardSource.Card.Owner) && second(TurnPhase.TurnTaker);
            }
            return false;
        }

        #endregion
    }
}
