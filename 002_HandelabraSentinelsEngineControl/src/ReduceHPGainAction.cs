/*
 * A game action that lowers the amount of a pending HP gain by a fixed number. It changes the
 * GainHPAction's Amount in place and logs the change. The real and pretend paths make the same
 * change and differ only in the log channel and text.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ReduceHPGainAction : GameAction
    {
        public ReduceHPGainAction(GameController gameController, GainHPAction gainHPAction, int amountToReduce) : base(gameController)
        {
            GainHPAction = gainHPAction;
            AmountToReduce = amountToReduce;
        }

        public ReduceHPGainAction(CardSource cardSource, GainHPAction gainHPAction, int amountToReduce)
            :this(cardSource.GameController, gainHPAction, amountToReduce)
        {
            // Set after the chained constructor; cardSource must be non-null since its
            // GameController is read first.
            CardSource = cardSource;
        }

        public int AmountToReduce
        {
            get;
            set;
        }

        public GainHPAction GainHPAction
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("[ReduceHPGainAction: GainHPAction={0}, AmountToReduce={1}]", GainHPAction, AmountToReduce);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // No lower bound is applied here. A gain of 2 reduced by 3 leaves Amount at -1.
            GainHPAction.Amount -= AmountToReduce;
            Log.Debug(LogName.GameState, string.Format("{0} reduces the HP gained by {1} by {2}.", SourceString, GainHPAction.HpGainer.Title, AmountToReduce));
            yield return null;
        }

        protected override IEnumerator DoPretendAction()
        {
            // The pretend path also edits the gain action's Amount. Only the log differs: it goes
            // to the Debug channel with a PRETEND prefix.
            GainHPAction.Amount -= AmountToReduce;
            Log.Debug(LogName.Debug, string.Format("PRETEND: {0} reduces the HP gained by {1} by {2}.", SourceString, GainHPAction.HpGainer.Title, AmountToReduce));
            yield return null;
        }
    }
}
