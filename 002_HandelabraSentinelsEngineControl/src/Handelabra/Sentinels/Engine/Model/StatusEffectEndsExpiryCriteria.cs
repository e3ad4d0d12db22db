/*
 * Criteria that matches a single status effect using ==. It is null-guarded through HasCriteria
 * and compared with other criteria by their effects.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// An <see cref="ICriteria"/> object that specifically matches one particular status effect.
    /// </summary>
    /// <seealso cref="Handelabra.Sentinels.Engine.Model.ICriteria{StatusEffect}"/>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class StatusEffectEndsExpiryCriteria : ICriteria<StatusEffect>
    {
        public StatusEffectEndsExpiryCriteria()
        {
            
        }

        [Obfuscation(Exclude = true)]
        public StatusEffect Effect { get; set; }

        public bool HasCriteria
        {
            // An unset effect counts as no criteria.
            get { return Effect != null; }
        }

        public Func<StatusEffect, bool> GetExpression()
        {
            // The lambda reads Effect when it runs, not when it is created, so changing Effect
            // later changes what matches.
            return effect => effect == Effect;
        }

        public bool IsSameAs(StatusEffectEndsExpiryCriteria other)
        {
            // Two criteria count as the same when their effects are equal by ==, including when
            // both are null.
            return this.Effect == other.Effect;
        }
    }
}
