/*
 * Lets turn takers matching its criteria take their play, power and draw phases in any order.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ChoosePhaseOrderStatusEffect : PhaseChangeStatusEffect
    {
        public ChoosePhaseOrderStatusEffect() : base()
        {
            // The criteria are created here, so ToString never reads a null criteria.
            this.TurnTakerCriteria = new TurnTakerCriteria();
        }

        [Obfuscation(Exclude = true)]
        public TurnTakerCriteria TurnTakerCriteria { get; private set; }

        public override string ToString()
        {
            // The sentence begins with whatever the criteria's ToString returns.
            return this.TurnTakerCriteria.ToString() + " may take their play, power, and draw phases in any order.";
        }
    }
}
