/*
 * Status effect granting immunity to matching damage. It reuses the inherited criteria and
 * equality, and it counts as redundant when an identical effect already exists.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ImmuneToDamageStatusEffect : DealDamageStatusEffect
    {
        public ImmuneToDamageStatusEffect()
            : base()
        {
        }

        /// <summary>
        /// The effect is redundant if any existing effect matches under IsSameAs. Because that
        /// comparison includes expiry criteria, two immunities that differ only in duration are
        /// both kept.
        /// </summary>
        public override bool IsRedundant(IEnumerable<StatusEffect> otherStatusEffects)
        {
            return otherStatusEffects.Any(se => this.IsSameAs(se));
        }

        public override bool CombineWithExistingInstance
        {
            get
            {
                return true;
            }
        }

        public override string ToString()
        {
            // Capitalize and Trim tidy the composed sentence before the final period is appended.
            return string.Format("{0} {1} immune to {2}{3}", this.TargetCriteria.ToString(), this.TargetCriteria.IsAreString(), this.DamageTypeCriteria.DamageString(), this.SourceCriteria.FromWhoString()).Capitalize().Trim() + ".";
        }
    }
}
