/*
 * Base for status effects that act on dealt damage. It bundles criteria for the damage's source
 * card, target card, damage type, amount and a linked status effect. Subclasses add the actual
 * action and the text. This class supplies equality over all of the criteria, swaps card
 * references, and derives implicit expiry conditions from specific cards or a linked effect named
 * in those criteria.
 */
namespace Handelabra.Sentinels.Engine.Model
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class DealDamageStatusEffect : StatusEffect, IDeserializationCallback
    {
        public DealDamageStatusEffect()
            : base()
        {
            this.SourceCriteria = new CardCriteria();
            this.TargetCriteria = new CardCriteria();
            this.DamageTypeCriteria = new DamageTypeCriteria();
            this.StatusEffectCriteria = new StatusEffectCriteria();
            this._damageAmountCriteria = new NumberCriteria();
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        private NumberCriteria _damageAmountCriteria;

        [System.Reflection.Obfuscation(Exclude = true)]
        public DamageTypeCriteria DamageTypeCriteria { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardCriteria SourceCriteria { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public CardCriteria TargetCriteria { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public StatusEffectCriteria StatusEffectCriteria { get; private set; }

        /// <summary>
        /// Lazily recreates the criteria when the backing field is null, e.g. on an instance
        /// deserialized from data that lacked it, so the getter never returns null.
        /// </summary>
        public NumberCriteria DamageAmountCriteria
        {
            get
            {
                if (this._damageAmountCriteria == null)
                {
                    _damageAmountCriteria = new NumberCriteria();
                }
                return this._damageAmountCriteria;
            }
            set
            {
                this._damageAmountCriteria = value;
            }
        }

        /// <summary>
        /// On top of the base expiry criteria, only the source and target criteria are swapped; the
        /// damage-type, amount and status-effect criteria are left untouched.
        /// </summary>
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            this.SourceCriteria.ReplaceReferences(fromCard, toCard);
            this.TargetCriteria.ReplaceReferences(fromCard, toCard);
        }

        /// <summary>
        /// Returns false for any other kind of effect. Otherwise it starts from the base comparison
        /// of expiry criteria and ANDs in every criteria object, so a single mismatch makes the
        /// result false.
        /// </summary>
        public override bool IsSameAs(StatusEffect other)
        {
            bool isSameAs = false;
            if (other is DealDamageStatusEffect)
            {
                DealDamageStatusEffect otherDealDamageEffect = other as DealDamageStatusEffect;
                
                isSameAs = base.IsSameAs(other);
                isSameAs &= this.SourceCriteria.IsSameAs(otherDealDamageEffect.SourceCriteria);
                isSameAs &= this.TargetCriteria.IsSameAs(otherDealDamageEffect.TargetCriteria);
                isSameAs &= this.DamageAmountCriteria.IsSameAs(otherDealDamageEffect.DamageAmountCriteria);
                isSameAs &= this.DamageTypeCriteria.IsSameAs(otherDealDamageEffect.DamageTypeCriteria);
                isSameAs &= this.StatusEffectCriteria.IsSameAs(otherDealDamageEffect.StatusEffectCriteria);
            }
            return isSameAs;
        }

        /// <summary>
        /// Adds the expiries implied by the criteria. A specific source or target card that is a
        /// target makes the effect end when that card leaves play. A linked effect makes this one
        /// end along with it. If the source and target are the same target card, that card is added
        /// to the list twice.
        /// </summary>
        public override void CreateImplicitExpiryConditions()
        {
            if (this.SourceCriteria.IsSpecificCard != null && this.SourceCriteria.IsSpecificCard.IsTarget)
            {
                this.UntilTargetLeavesPlay(this.SourceCriteria.IsSpecificCard);
            }

            if (this.TargetCriteria.IsSpecificCard != null && this.TargetCriteria.IsSpecificCard.IsTarget)
            {
                this.UntilTargetLeavesPlay(this.TargetCriteria.IsSpecificCard);
            }

            if (this.StatusEffectCriteria.Effect != null)
            {
                this.UntilEffectExpires(this.StatusEffectCriteria.Effect);
            }
        }
    }
}
