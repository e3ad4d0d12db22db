/*
 * Blocks HP gain for cards matching the inherited target criteria, changing only the text and
 * reusing the base class for the rest.
 */
using System;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CannotGainHPStatusEffect : GainHPStatusEffect
    {
        public CannotGainHPStatusEffect()
            : base()
        {
        }

        public override string ToString()
        {
            string desc = TargetCriteria.ToString().TrimEnd();
            // Trailing and outer spaces are trimmed, so empty criteria text still leaves a tidy
            // sentence before Capitalize is applied.
            return (string.Format("{0} cannot gain HP.", desc).Trim()).Capitalize();
        }
  
    }
}
