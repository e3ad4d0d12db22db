/*
 * Base for status effects keyed to turn phases. It holds a To and a From TurnPhaseCriteria, which
 * the constructor creates so subclasses can set conditions on them directly.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class PhaseChangeStatusEffect : StatusEffect
    {
        public PhaseChangeStatusEffect()
        {
            ToTurnPhaseCriteria = new TurnPhaseCriteria();
            FromTurnPhaseCriteria = new TurnPhaseCriteria();
        }

        /// <summary>
        /// Reads ToTurnPhaseCriteria and falls back to the obsolete TurnPhaseCriteria when it is
        /// null. PreventPhaseActionStatusEffect reads through this property.
        /// </summary>
        public TurnPhaseCriteria ActualToTurnPhaseCriteria
        {
            get
            {
                return ToTurnPhaseCriteria ?? TurnPhaseCriteria;
            }
        }

        [Obsolete("Only used to support old save files.", false)]
        [Obfuscation(Exclude = true)]
        public TurnPhaseCriteria TurnPhaseCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public TurnPhaseCriteria ToTurnPhaseCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public TurnPhaseCriteria FromTurnPhaseCriteria
        {
            get;
            private set;
        }
    }
}
