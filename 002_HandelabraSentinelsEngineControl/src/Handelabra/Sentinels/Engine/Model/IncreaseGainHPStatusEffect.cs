/*
 * HP-gain effect that raises the amount gained by a fixed number, inheriting the source and target
 * criteria from the base class.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class IncreaseGainHPStatusEffect : GainHPStatusEffect
    {
        public IncreaseGainHPStatusEffect(int amount) : base()
        {
            Amount = amount;
        }

        [Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        public override string ToString()
        {
            string to = "";
            // Each part stays empty when its criteria has none, which leaves gaps in the format.
            // The final TrimExtraSpaces call is then applied to the joined text.
            if (TargetCriteria.HasCriteria) to = TargetCriteria.ByWhoString();

            string from = "";
            if (SourceCriteria.HasCriteria) from = SourceCriteria.FromWhoString();

            return (string.Format("Increase {0}HP gain {1} {2} by {3}.", TheNextString(), from, to, Amount)).TrimExtraSpaces();
        }
    }
}
