/*
 * Holds one selectable option for a hero: its display text, selection type, a coroutine factory to
 * run when chosen, an optional display condition and a forced-action message. It has no behaviour
 * of its own. SelectFunctionDecision reads these properties and also overwrites
 * HeroTurnTakerController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class Function
    {
        #region Constructors
        public Function(HeroTurnTakerController hero, string displayText, SelectionType type, Func<IEnumerator> function, bool? onlyDisplayIfTrue = null, string forcedActionMessage = null)
        {
            this.HeroTurnTakerController = hero;
            this.DisplayText = displayText;
            this.SelectionType = type;
            this.FunctionToExecute = function;
            this.OnlyDisplayIfTrue = onlyDisplayIfTrue;
            this.ForcedActionMessage = forcedActionMessage;
        }
        #endregion

        #region Properties
        public HeroTurnTakerController HeroTurnTakerController { get; set; }
        public string DisplayText { get; set; }
        public Func<IEnumerator> FunctionToExecute { get; set; }
        public SelectionType SelectionType { get; set; }
        /// <summary>
        /// Null or true keeps the option offered. Only an explicit false makes
        /// SelectFunctionDecision drop it.
        /// </summary>
        public bool? OnlyDisplayIfTrue { get; set; }
        public string ForcedActionMessage { get; set; }
        #endregion
    }
}
