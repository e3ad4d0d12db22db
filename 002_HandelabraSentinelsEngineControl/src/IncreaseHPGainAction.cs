/*
 * Adds a set number to the amount of a pending GainHPAction, so one effect can change how much HP
 * another action will restore. The real path and the pretend path apply the same addition to
 * GainHPAction.Amount. They differ only in the log channel and in the message prefix.
 */
using System;
using System.Collections;

using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{

    /// <summary>
    /// Represents a game action that increases the HP gain by GainHPAction of a GainHPAction.
    /// </summary>
    public class IncreaseHPGainAction : GameAction
    {
        public IncreaseHPGainAction(GameController gameController, GainHPAction gainHPAction, int amountToIncrease) : base(gameController)
        {
            GainHPAction = gainHPAction;
            AmountToIncrease = amountToIncrease;
        }

        /// <summary>
        /// Takes the GameController from cardSource and then records cardSource itself as this
        /// action's CardSource.
        /// </summary>
        public IncreaseHPGainAction(CardSource cardSource, GainHPAction gainHPAction, int amountToIncrease) : this(cardSource.GameController, gainHPAction, amountToIncrease)
        {
            CardSource = cardSource;
        }

        /// <summary>
        /// The amount to increase the HP of the gain.
        /// </summary>
        public int AmountToIncrease { get; set; }
        /// <summary>
        /// The GainHPAction that will be altered.
        /// </summary>
        public GainHPAction GainHPAction { get; set; }

        public override string ToString()
        {
            return string.Format("[IncreaseHPGainAction: GainHPAction={0}, AmountToIncrease={1}]", GainHPAction, AmountToIncrease);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Adds to whatever Amount holds when this runs, so earlier changes stack. Example:
            // Amount 2 with AmountToIncrease 1 becomes 3. A negative AmountToIncrease lowers the
            // gain.
            GainHPAction.Amount += AmountToIncrease;

            Log.Debug(LogName.Action, string.Format("{0} increases the HP gained by {1} by {2}.", SourceString, GainHPAction.HpGainer.Title, AmountToIncrease));

            yield return null;
        }

        protected override IEnumerator DoPretendAction()
        {
            // Changes the same GainHPAction.Amount as DoActionOnSuccess, and logs at Verbose with
            // a PRETEND prefix.
            GainHPAction.Amount += AmountToIncrease;

            Log.Debug(LogName.Verbose, string.Format("PRETEND: {0} increases the HP gained by {1} by {2}.", SourceString, GainHPAction.HpGainer.Title, AmountToIncrease));

            yield return null;
        }
    }




}
