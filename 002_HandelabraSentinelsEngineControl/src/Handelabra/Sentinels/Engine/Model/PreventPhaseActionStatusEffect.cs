/*
 * Phase-change status effect whose text says that a turn taker skips one phase, built from
 * ActualToTurnPhaseCriteria.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class PreventPhaseActionStatusEffect : PhaseChangeStatusEffect
    {
        public PreventPhaseActionStatusEffect()
        {
        }

        /// <summary>
        /// Returns null when the criteria names no turn taker. No phase, or a phase outside the
        /// five listed, leaves phaseText empty. Example: a turn taker named T with Phase.PlayCard
        /// gives "Skip T's Play Card phase."
        /// </summary>
        public override string ToString()
        {
            if (ActualToTurnPhaseCriteria.TurnTaker != null)
            {
                TurnTaker turnTaker = ActualToTurnPhaseCriteria.TurnTaker;
                Phase? phase = ActualToTurnPhaseCriteria.Phase;
                string phaseText = "";

                if (phase == Phase.Start)
                {
                    phaseText = "Start of Turn";
                } 
                else if (phase == Phase.PlayCard)
                {
                    phaseText = "Play Card";
                }
                else if (phase == Phase.UsePower)
                {
                    phaseText = "Use Power";
                }
                else if (phase == Phase.DrawCard)
                {
                    phaseText = "Draw Card";
                }
                else if (phase == Phase.End)
                {
                    phaseText = "End of Turn";
                }               

                // The sentence is built by concatenation and then passed as the format string with
                // no arguments.
                return String.Format("Skip " + turnTaker.Name + "'s " + phaseText + " phase.", new object[] { });
            }
            return null;
        }
    }
}
