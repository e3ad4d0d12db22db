/*
 * Status effect that lowers matching damage by a fixed amount. Reductions with a use count can
 * merge with an equal existing one by summing their amounts, while reductions without a count
 * never combine. Equality here uses the card source's identifier and the specific source and
 * target cards instead of the full criteria comparison.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Linq;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ReduceDamageStatusEffect : DealDamageStatusEffect
    {
        public ReduceDamageStatusEffect(int amount)
        {
            this.Amount = amount;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        public override bool CombineWithExistingInstance
        {
            get
            {
                if (this.NumberOfUses.HasValue)
                {
                    // Combinable if tied to a number of uses, i.e. not an aura
                    return true;
                }
                return false;
            }
        }

        public override bool IsSameAs(StatusEffect other)
        {
            bool isSameAs = false;
            if (other is ReduceDamageStatusEffect)
            {
                ReduceDamageStatusEffect otherReduceEffect = other as ReduceDamageStatusEffect;
                // Only three things are compared. Two reductions from the same card against the
                // same specific target and source are therefore equal even if their damage type,
                // amount or expiry differ. A null CardSource on either side throws.
                isSameAs = (this.CardSource.Identifier == otherReduceEffect.CardSource.Identifier)
                    && (this.TargetCriteria.IsSpecificCard == otherReduceEffect.TargetCriteria.IsSpecificCard)
                    && (this.SourceCriteria.IsSpecificCard == otherReduceEffect.SourceCriteria.IsSpecificCard);
            }
            return isSameAs;
        }

        public override void CombineWithStatusEffect(StatusEffect se)
        {
            if (se is ReduceDamageStatusEffect)
            {
                // Amounts add up, e.g. reduce by 1 combined with reduce by 2 becomes reduce by 3.
                this.Amount += (se as ReduceDamageStatusEffect).Amount;
            }
            else
            {
                Log.Warning("Unable to combine '" + this.ToString() + "' with '" + se.ToString());
            }
        }

        public override string ToString()
        {
            string message = string.Format("Reduce {0}{1} dealt {2} {3} by {4}.", this.TheNextString(), this.DamageTypeCriteria.DamageString(), this.SourceCriteria.ByWhoString(), this.TargetCriteria.ToWhoString(), this.Amount).TrimExtraSpaces();
            // A target string containing a particular name gets an extra flavour line appended.
            if (this.TargetCriteria.ToWhoString().Contains("Guise"))
            {
                message += " So stealthy!";
            }
            return message;
        }
    }
}
