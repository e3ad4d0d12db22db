/*
 * Status effect that changes the damage type of matching damage to one fixed type; the matching
 * criteria are inherited and only the new type is stored here.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ChangeDamageTypeStatusEffect : DealDamageStatusEffect
    {
        public ChangeDamageTypeStatusEffect(DamageType type)
        {
            this.DamageType = type;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public DamageType DamageType { get; set; }

        public override string ToString()
        {
            // The format string puts no spaces around the by-who and to-who parts, so those
            // strings must carry their own padding; TrimExtraSpaces then collapses repeated
            // spaces.
            return string.Format("{0} dealt{1}{2}is changed to {3}.", this.DamageTypeCriteria.DamageString(), this.SourceCriteria.ByWhoString(), this.TargetCriteria.ToWhoString(), this.DamageType).TrimExtraSpaces();
        }
    }
}
