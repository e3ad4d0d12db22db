/*
 * Lowers a turn phase's action-count modifier by AmountToReduce and logs the change. If the phase
 * has no modifier stored yet, the result starts from zero.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ReducePhaseActionCountAction : GameAction
    {
        public int AmountToReduce { get; set; }
        public Model.TurnPhase TurnPhase { get; set; }

        public ReducePhaseActionCountAction(GameController gameController, Model.TurnPhase turnPhase, int amount)
            : base(gameController)
        {
            TurnPhase = turnPhase;
            AmountToReduce = amount;
        }

        public ReducePhaseActionCountAction(CardSource cardSource, Model.TurnPhase turnPhase, int amount)
            : this(cardSource.GameController, turnPhase, amount)
        {
            CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Example: with no modifier and an amount of 1, the modifier becomes -1; with a
            // modifier of 2 and an amount of 1, it becomes 1. A negative amount raises the
            // modifier instead.
            if (TurnPhase.PhaseActionCountModifiers != null)
            {
                TurnPhase.PhaseActionCountModifiers -= AmountToReduce;
            }
            else
            {
                TurnPhase.PhaseActionCountModifiers = -AmountToReduce;
            }
            Log.Debug(LogName.Actions, String.Format("{0} reduced the action count of {1} by {2}.", SourceString, TurnPhase.Phase, AmountToReduce));
            yield return null;
        }
    }
}
