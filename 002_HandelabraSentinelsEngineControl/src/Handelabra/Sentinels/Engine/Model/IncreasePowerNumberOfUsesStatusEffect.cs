using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Increases the number of times a power can be used.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class IncreasePowerNumberOfUsesStatusEffect : UsePowerStatusEffect
    {
        /// <summary>
        /// Amount is stored here, but the text below always describes a single extra use.
        /// </summary>
        public IncreasePowerNumberOfUsesStatusEffect(int amount)
        {
            Amount = amount;
        }

        /// <summary>
        /// The amount by which to increase the number of uses.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        public override string ToString()
        {
            string description = string.Format("{0} may use a power an extra time this turn.", TurnTakerCriteria);

            // When the effect is tied to a specific card that has body text, the first line of
            // that text is used in place of the generic wording.
            if (UsePowerCriteria.IsSpecificCard != null
                && UsePowerCriteria.IsSpecificCard.Definition.Body != null
                && UsePowerCriteria.IsSpecificCard.Definition.Body.FirstOrDefault() != null)
            {
                description = string.Format("{0} may be used an additional time this turn.", UsePowerCriteria.IsSpecificCard.Definition.Body.FirstOrDefault());
            }

            return description;
        }
    }
}
