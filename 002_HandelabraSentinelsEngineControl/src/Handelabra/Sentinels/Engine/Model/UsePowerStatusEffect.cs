/*
 * Abstract base for status effects about using powers. It holds a turn-taker criteria and a power
 * criteria, both created by the constructor.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class UsePowerStatusEffect : StatusEffect
    {
        public UsePowerStatusEffect()
        {
            TurnTakerCriteria = new TurnTakerCriteria();
            UsePowerCriteria = new UsePowerCriteria();
        }

        [Obfuscation(Exclude = true)]
        public TurnTakerCriteria TurnTakerCriteria { get; private set; }

        [Obfuscation(Exclude = true)]
        public UsePowerCriteria UsePowerCriteria { get; private set; }

        /// <summary>
        /// After the base update, only the power criteria is retargeted.
        /// </summary>
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);

            UsePowerCriteria.ReplaceReferences(fromCard, toCard);
        }
    }
}
