/*
 * Base status effect for HP gain that pairs a source-card criteria with a target-card criteria.
 * Both criteria are created empty in the constructor, so they are never null. Subclasses inherit
 * its reference replacement, its sameness check and its automatic expiry.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class GainHPStatusEffect : StatusEffect, IDeserializationCallback
    {
        public GainHPStatusEffect() : base()
        {
            this.SourceCriteria = new CardCriteria();
            this.TargetCriteria = new CardCriteria();
        }

        /// <summary>
        /// Limits the cards that can cause the effect triggers.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CardCriteria SourceCriteria { get; private set; }

        /// <summary>
        /// Limits which cards gaining HP the effect applies to; it also decides the implicit expiry
        /// below.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CardCriteria TargetCriteria { get; private set; }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            // Both criteria are updated along with the base, so no card reference is left pointing
            // at the replaced card.
            SourceCriteria.ReplaceReferences(fromCard, toCard);
            TargetCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override bool IsSameAs(StatusEffect other)
        {
            bool result = false;
            // An effect of any other type is never the same. For an HP-gain effect, the base
            // comparison and both criteria must all agree.
            if (other is GainHPStatusEffect)
            {
                GainHPStatusEffect otherEffect = other as GainHPStatusEffect;
                result = base.IsSameAs(other);
                result &= this.SourceCriteria.IsSameAs(otherEffect.SourceCriteria) &&
                    this.TargetCriteria.IsSameAs(otherEffect.TargetCriteria);
            }
            return result;
        }

        public override void CreateImplicitExpiryConditions()
        {
            // Expiry is added only when the target criteria names one specific card and that card
            // is a target; then the effect ends as that card leaves play. Broader criteria add no
            // implicit expiry.
            if (TargetCriteria.IsSpecificCard != null)
            {
                if (TargetCriteria.IsSpecificCard.IsTarget)
                {
                    UntilTargetLeavesPlay(TargetCriteria.IsSpecificCard);
                }
            }
        }
    }
}
