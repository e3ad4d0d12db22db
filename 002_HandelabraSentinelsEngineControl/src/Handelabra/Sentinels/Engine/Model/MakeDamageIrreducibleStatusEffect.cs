/*
 * Damage status effect that describes damage as irreducible and ignores further stacks when
 * combined.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class MakeDamageIrreducibleStatusEffect : DealDamageStatusEffect
    {
        public MakeDamageIrreducibleStatusEffect()
        {
        }

        /// <summary>
        /// Placeholder {3} puts TheNextString first, followed by the damage, source and target
        /// phrases. Empty from/to phrases leave gaps, which TrimExtraSpaces is applied to.
        /// </summary>
        public override string ToString()
        {

            return (string.Format("{3}{0} dealt {1} {2} is irreducible.",
                DamageTypeCriteria.DamageString(), 
                SourceCriteria.FromWhoString(), 
                TargetCriteria.ToWhoString(), 
                TheNextString())).TrimExtraSpaces();
        }

        public override void CombineWithStatusEffect(StatusEffect se)
        {
            // Doesn't matter how many stacks of irreducibility are present.
        }

    }
}
