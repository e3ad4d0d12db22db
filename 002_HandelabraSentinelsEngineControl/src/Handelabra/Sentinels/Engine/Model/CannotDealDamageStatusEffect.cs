/*
 * Builds the player-facing text for a status effect that stops matching damage. All of its
 * matching criteria come from DealDamageStatusEffect, and it adds only a ToString override.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Linq;
    using System.Reflection;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CannotDealDamageStatusEffect : DealDamageStatusEffect
    {
        public CannotDealDamageStatusEffect()
        {
        }

        public override string ToString()
        {
            string damageString = string.Empty;
            string target = this.TargetCriteria.ToWhoString().TrimEnd();
            // A null use count means the effect has no use limit. A count turns the text into
            // prevention of that many upcoming damage instances.
            if (this.NumberOfUses == null)
            {
                damageString = string.Format("{1} cannot deal {0}{2}.", this.DamageTypeCriteria.DamageString(), this.SourceCriteria, target).TrimExtraSpaces();
            }
            else
            {
                string damageWord = this.NumberOfUses.Value.ToString_SingularOrPlural("damage", "damages");
                // The count is spelled out only when it is above one, e.g. 3 gives 'Prevent the
                // next 3 ...', while 1 leaves no number in the sentence.
                string numberString = (this.NumberOfUses.Value > 1) ? this.NumberOfUses.Value + " " : "";
                damageString = string.Format("Prevent the next {2}{0} from {1}{3}.", damageWord, this.SourceCriteria, numberString, target).TrimExtraSpaces();
            }
            return damageString;
        }
    }
}
