using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// An <see cref="ICriteria"/> object that matches <see cref="StatusEffect"/> objects based on various
    /// criteria. A specific status effect may be included, along with a card that the effect comes from.
    /// </summary>
    /// <seealso cref="Handelabra.Sentinels.Engine.Model.ICriteria{StatusEffect}"/>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class StatusEffectCriteria : ICriteria<StatusEffect>
    {
        public StatusEffectCriteria()
        {
            
        }

        [Obfuscation(Exclude = true)]
        public StatusEffect Effect { get; set; }

        [Obfuscation(Exclude = true)]
        public Card CardWithPower { get; set; }

        /// <summary>
        /// Only Effect decides HasCriteria; CardWithPower plays no part in it.
        /// </summary>
        public bool HasCriteria
        {
            get { return Effect != null; }
        }

        public Func<StatusEffect, bool> GetExpression()
        {
            // Matching and IsSameAs compare Effect by reference and ignore CardWithPower, so two
            // criteria differing only in that card are treated as the same.
            return effect => effect == Effect;
        }

        public bool IsSameAs(StatusEffectCriteria other)
        {
            return this.Effect == other.Effect;
        }
    }
}
