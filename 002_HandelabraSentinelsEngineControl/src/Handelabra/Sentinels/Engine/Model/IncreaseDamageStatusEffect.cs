/*
 * Status effect that raises matching damage by a fixed amount. Two increases that compare equal
 * can be merged by summing their amounts. ToString builds a sentence from the criteria, and falls
 * back to the linked power's card when the source criteria give no wording.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Reflection;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class IncreaseDamageStatusEffect : DealDamageStatusEffect
    {
        public IncreaseDamageStatusEffect(int amount)
        {
            this.Amount = amount;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        /// <summary>
        /// The other effect must also be an increase, and then the base comparison decides. Amount
        /// is not compared, so increases of 1 and 2 with identical criteria count as the same.
        /// </summary>
        public override bool IsSameAs(StatusEffect other)
        {
            bool isSameAs = false;
            if (other is IncreaseDamageStatusEffect)
            {
                isSameAs = base.IsSameAs(other);
            }
            return isSameAs;
        }

        public override bool CombineWithExistingInstance
        {
            get
            {
                return true;
            }
        }

        public override void CombineWithStatusEffect(StatusEffect se)
        {
            if (se is IncreaseDamageStatusEffect)
            {
                // Amounts add up, e.g. an existing +1 merged with a +2 becomes +3; the effect
                // being merged in is not changed.
                this.Amount += (se as IncreaseDamageStatusEffect).Amount;
            }
            else
            {
                Log.Warning("No way to combine '" + this.ToString() + "' and '" + se + "'.");
            }
        }

        public override string ToString()
        {
            string byWho = this.SourceCriteria.ByWhoString();
            // When the source criteria produce no 'by' text, a linked effect with a known power
            // card supplies it, giving text such as 'by X's power'.
            if (byWho == "" && this.StatusEffectCriteria.Effect != null && this.StatusEffectCriteria.CardWithPower != null)
            {
                byWho = "by " + this.StatusEffectCriteria.CardWithPower.Title + "'s power";
            }

            string message = string.Format("Increase {0}{1} dealt {2} {3} by {4}.", this.TheNextString(), this.DamageTypeCriteria.DamageString(), byWho, this.TargetCriteria.ToWhoString(), this.Amount).TrimExtraSpaces();
            // Certain exact source strings get an extra flavour line appended after the main
            // sentence.
            if (this.SourceCriteria.ByWhoString() == "Guise")
            {
                message += " [b]wrraaarrrrr!!![/b]";
            }
            else if (this.SourceCriteria.ByWhoString() == "Santa Guise")
            {
                message += " Extra punchy goodness! Ho ho ho!";
            }
            return message;
        }
    }
}
