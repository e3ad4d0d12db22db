/*
 * Status effect that runs a named method on a card when damage matching its criteria is dealt,
 * handing the card, method name, description, trigger types and source card to the reflection
 * base. It adds criteria on damage source, target, damage type and amount, plus a hero decision
 * maker. Its timing is set to Before.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OnDealDamageStatusEffect : ReflectionStatusEffect
    {
        [Obfuscation(Exclude = true)]
        public DamageTypeCriteria DamageTypeCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public CardCriteria SourceCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public CardCriteria TargetCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public NumberCriteria DamageAmountCriteria
        {
            get;
            private set;
        }

        [Obfuscation(Exclude = true)]
        public HeroTurnTaker DecisionMaker
        {
            get;
            private set;
        }

        public OnDealDamageStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, HeroTurnTaker decisionMaker, Card cardSource)
            : base(cardWithMethod, methodToExecute, description, triggerTypes, cardSource)
        {
            // All four criteria start empty, so callers narrow them after construction and none is
            // ever null.
            this.SourceCriteria = new CardCriteria();
            this.TargetCriteria = new CardCriteria();
            this.DamageTypeCriteria = new DamageTypeCriteria();
            this.DamageAmountCriteria = new NumberCriteria();
            // Timing is Before here, while the draw-card effect uses After.
            BeforeOrAfter = BeforeOrAfter.Before;
            this.DecisionMaker = decisionMaker;
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            // After the base updates its own references, only the source and target criteria are
            // passed the replacement.
            base.ReplaceReferences(fromCard, toCard);
            this.SourceCriteria.ReplaceReferences(fromCard, toCard);
            this.TargetCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override string ToString()
        {
            // The displayed text is the stored description, unchanged.
            return string.Format("{0}", Description);
        }
    }
}
