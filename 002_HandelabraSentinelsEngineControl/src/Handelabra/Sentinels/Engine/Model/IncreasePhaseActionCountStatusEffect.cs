/*
 * Carries an Amount for a phase-change status effect and describes it in words drawn from the
 * inherited ToTurnPhaseCriteria.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class IncreasePhaseActionCountStatusEffect : PhaseChangeStatusEffect
    {
        public IncreasePhaseActionCountStatusEffect(int amount)
        {
            Amount = amount;
        }

        [Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        /// <summary>
        /// Starts from a generic sentence with the criteria text and Amount, then swaps in a fixed
        /// sentence for the play, power and draw phases. Those sentences read
        /// ToTurnPhaseCriteria.TurnTaker, which must be set. Other phases keep the generic text.
        /// </summary>
        public override string ToString()
        {
            string output = String.Format("Increased permitted actions of {0} by {1}.", ToTurnPhaseCriteria, Amount);
            if (ToTurnPhaseCriteria.Phase == Phase.PlayCard)
            {
                output = ToTurnPhaseCriteria.TurnTaker.Name + " may play an extra card this turn.";
            }
            else if (ToTurnPhaseCriteria.Phase == Phase.UsePower)
            {
                output = ToTurnPhaseCriteria.TurnTaker.Name + " may use an extra power this turn.";
            }
            else if (ToTurnPhaseCriteria.Phase == Phase.DrawCard)
            {
                output = ToTurnPhaseCriteria.TurnTaker.Name + " may draw an extra card this turn.";
            }

            return output;
        }
    }
}
