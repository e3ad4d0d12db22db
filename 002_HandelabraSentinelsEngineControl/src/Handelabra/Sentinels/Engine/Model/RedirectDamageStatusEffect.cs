/*
 * Status effect that sends matching damage to another target, either a fixed card or any card
 * meeting RedirectableTargets. The redirect can be optional, and it can heal the final target.
 * Most of the class assembles readable text from the inherited criteria. It also swaps the fixed
 * redirect card when card references are replaced.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Reflection;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class RedirectDamageStatusEffect : DealDamageStatusEffect
    {
        public RedirectDamageStatusEffect()
        {
            this.RedirectableTargets = new CardCriteria();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public Card RedirectTarget { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardCriteria RedirectableTargets { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsOptional { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int? FinalTargetRegainsHP { get; set; }

        public override string ToString()
        {
            string target = "";
            // A fixed redirect card takes precedence over the criteria; if both are null, no
            // destination text is added.
            if (this.RedirectTarget != null)
            {
                target = " to " + this.RedirectTarget.Title;
            }
            else if (this.RedirectableTargets != null)
            {
                target = this.RedirectableTargets.ToWhoString().TrimExtraSpaces().Trim();
                // The bare generic wording from the criteria is replaced with 'to another target'.
                if (target == "to targets")
                {
                    target = " to another target";
                }
            }

            string damageType = this.DamageTypeCriteria.DamageString().Trim();
            string toWhom = this.TargetCriteria.ToWhoString().Trim();
            if (this.NumberOfUses != null)
            {
                // For a single use the text is made singular, e.g. 'to hero targets' becomes 'to a
                // hero target'. Replace affects every occurrence in the string.
                if (this.NumberOfUses.Value == 1)
                {
                    damageType = "the next " + damageType;
                    toWhom = toWhom.Replace("to ", "to a ");
                    toWhom = toWhom.Replace("targets", "target");
                }
            }

            string newTargetRegainsHPText = "";
            if (this.FinalTargetRegainsHP != null)
            {
                newTargetRegainsHPText = string.Format(" Whenever they are dealt damage this way, they regain {0} HP.", this.FinalTargetRegainsHP.Value);
            }

            // A non-empty by-who part gets a leading space so it does not run into 'dealt'.
            string byWho = this.SourceCriteria.ByWhoString().Trim();
            if (byWho != "")
            {
                byWho = " " + byWho;
            }

            // if all the criteria are being used, ensure there is a space between "by whom" and "to whom"
            if (toWhom != "" && target != "")
            {
                byWho += " ";
            }

            // Trim and TrimExtraSpaces remove any doubled or edge spaces left behind by empty
            // parts.
            return string.Format("Redirect {0} dealt{1}{2}{3}.{4}", damageType, byWho, toWhom, target, newTargetRegainsHPText).Trim().TrimExtraSpaces();
        }

        /// <summary>
        /// Besides the inherited criteria, only RedirectTarget is swapped; RedirectableTargets
        /// keeps its references.
        /// </summary>
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);

            if (this.RedirectTarget != null)
            {
                if (this.RedirectTarget == fromCard)
                {
                    this.RedirectTarget = toCard;
                }
            }
        }
    }
}
