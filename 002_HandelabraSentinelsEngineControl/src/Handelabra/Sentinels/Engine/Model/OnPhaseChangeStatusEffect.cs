using System;
using System.ComponentModel;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Note, both Turn Phase and Turn Taker can change, it is up to the Status Effect
    /// to figure out what it wants to focus on.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OnPhaseChangeStatusEffect : ReflectionStatusEffect
    {
        [Obfuscation(Exclude = true)]
        public TurnPhaseCriteria TurnPhaseCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public TurnTakerCriteria TurnTakerCriteria
        {
            get;
            private set;
        }


        /// <summary>
        /// Both criteria start empty and the reaction runs after the phase change; the summary says
        /// both phase and turn taker may change, so the criteria decide which one matters.
        /// </summary>
        public OnPhaseChangeStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, Card cardSource)
            : base(cardWithMethod, methodToExecute, description, triggerTypes, cardSource)
        {
            this.TurnPhaseCriteria = new TurnPhaseCriteria();
            this.TurnTakerCriteria = new TurnTakerCriteria();
            BeforeOrAfter = BeforeOrAfter.After;
        }

        public override string ToString()
        {
            // Shows only the caller's Description, so that text must read as a whole rule.
            return string.Format("{0}", Description);
        }
    }
}
