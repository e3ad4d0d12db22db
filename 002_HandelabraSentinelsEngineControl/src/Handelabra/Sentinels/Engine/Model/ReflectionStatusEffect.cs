using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Action to execute a method via reflection
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public abstract class ReflectionStatusEffect : StatusEffect
    {
        #region Constructors (1)

        /// <summary>
        /// New instances do not stack by default, so a matching instance is combined instead of
        /// added.
        /// </summary>
        public ReflectionStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, Card cardSource)
        {
            this.CardWithMethod = cardWithMethod;
            this.MethodToExecute = methodToExecute;
            this.Description = description;
            this.TriggerTypes = triggerTypes;
            this.CanEffectStack = false;
            this.CardSource = cardSource;
        }

        #endregion Constructors

        #region Properties (6)

        /// <summary>
        /// The card whose class contains the method
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Card CardWithMethod { get; private set; }

        /// <summary>
        /// The method in "CardWithMethod.MethodToCall" format
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string MethodToExecute { get; private set; }

        /// <summary>
        /// A human-readable description of this effect
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Description { get; private set; }

        /// <summary>
        /// Gets the trigger types.
        /// </summary>
        /// <value>
        /// The trigger types.
        /// </value>
        [Obfuscation(Exclude = true)]
        public TriggerType[] TriggerTypes { get; private set; }

        /// <summary>
        /// Whether several instances of this effect may stack instead of being combined.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool CanEffectStack { get; set; }

        /// <summary>
        /// This is the inverse of CanEffectStack. Setting CanEffectStack to true lets copies
        /// coexist.
        /// </summary>
        public override bool CombineWithExistingInstance
        {
            get
            {
                return !CanEffectStack;
            }
        }

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public override bool IsSameAs(StatusEffect other)
        {
            // Besides the base comparison, the source card must match. Otherwise effects from
            // different sources would be treated as the same.
            return base.IsSameAs(other) && other.CardSource == this.CardSource;
        }

        #endregion Methods
    }
}
