using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// When a character uses a power, they deal some damage to a target or targets
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class DealDamageAfterUsePowerStatusEffect : UsePowerStatusEffect
    {
        /// <summary>
        /// Fixes an After, damage-dealing effect on the hero's next power use. A null target
        /// together with a null NumberOfTargets means all targets.
        /// </summary>
        public DealDamageAfterUsePowerStatusEffect(HeroTurnTaker hero, Card damageSource, Card target, int amount, DamageType damageType, int? numberOfTargets, bool isIrreducible)
        {
            // Record values
            Hero = hero;
            DamageSource = damageSource;
            Target = target;
            Amount = amount;
            DamageType = damageType;
            NumberOfTargets = numberOfTargets;
            IsIrreducible = isIrreducible;

            // Set fields that won't change
            BeforeOrAfter = BeforeOrAfter.After;
            // This is always true for this type. Code that checks the flag can treat every
            // instance as one that deals damage.
            DoesDealDamage = true;
        }

        /// <summary>
        /// The hero triggering this power
        /// </summary>
        [Obfuscation(Exclude = true)]
        public HeroTurnTaker Hero { get; private set; }

        /// <summary>
        /// The card that deals the damage
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Card DamageSource { get; private set; }

        /// <summary>
        /// The card that receives the damage
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Card Target { get; private set; }

        /// <summary>
        /// The amount of damage to deal
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        /// <summary>
        /// The type of damage to deal
        /// </summary>
        [Obfuscation(Exclude = true)]
        public DamageType DamageType { get; private set; }

        /// <summary>
        /// The number of targets receiving damage. If null, all targets.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int? NumberOfTargets { get; private set; }

        /// <summary>
        /// Whether the damage is irreducible
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsIrreducible { get; private set; }

        /// <summary>
        /// Folding another instance of the same type in only adds its damage. For example, 2 plus 3
        /// gives 5. Source, target, type, target count and irreducibility stay as they were on this
        /// instance.
        /// </summary>
        public override void CombineWithStatusEffect(StatusEffect se)
        {
            if (se is DealDamageAfterUsePowerStatusEffect)
            {
                DealDamageAfterUsePowerStatusEffect destated = se as DealDamageAfterUsePowerStatusEffect;
                Amount += destated.Amount;
            }
        }

        public override string ToString()
        {
            string description = "The next time " + Hero.Name + " uses a power, ";

            // A null source, or the hero's own character card as the source, is worded as "they".
            if (Hero.CharacterCard == DamageSource || DamageSource == null)
            {
                description += "they deal ";
            }
            else
            {
                description += (DamageSource.Title + " deals ");
            }
            // A named target takes precedence over a target count. For example, a count of 3 reads
            // "3 targets", and a count of 1 uses the singular form.
            if (Target != null)
            {
                description += (Target.Title + " ");
            }
            else if (NumberOfTargets.HasValue)
            {
                if (NumberOfTargets.Value == 1)
                {
                    description += "1 target ";
                }
                else
                {
                    description += (NumberOfTargets.Value + " targets ");
                }
            }
            else
            {
                description += "all targets ";
            }
            description += Amount + " " + DamageType + " damage.";
            return description;
        }

        /// <summary>
        /// The base references are swapped first, then the source and the target. This keeps the
        /// effect pointing at the card that replaced the old one.
        /// </summary>
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            if (DamageSource == fromCard)
            {
                DamageSource = toCard;
            }
            if (Target == fromCard)
            {
                Target = toCard;
            }
        }

    }
}
