/*
 * Status effect that runs a named method on a card, through the reflection base, after a card
 * matching its drawn-card criteria is drawn. It also records a hero decision maker and whether
 * running it is optional.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OnDrawCardStatusEffect : ReflectionStatusEffect
    {
        [Obfuscation(Exclude = true)]
        public CardCriteria CardDrawnCriteria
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

        /// <summary>
        /// Gets whether this status effect's execution is optional or basic.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsOptional
        {
            get;
            private set;
        }

        public OnDrawCardStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, HeroTurnTaker decisionMaker, bool isOptional, Card cardSource)
            : base(cardWithMethod, methodToExecute, description, triggerTypes, cardSource)
        {
            // The drawn-card criteria start empty and the timing is fixed to After, while the
            // damage and HP-gain effects use Before.
            this.CardDrawnCriteria = new CardCriteria();
            BeforeOrAfter = BeforeOrAfter.After;
            this.DecisionMaker = decisionMaker;
            this.IsOptional = isOptional;
        }
        
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            // Keeps the drawn-card criteria pointing at the replacement card after the base
            // updates its own references.
            this.CardDrawnCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override string ToString()
        {
            // Displays only the description given at construction.
            return string.Format("{0}", Description);
        }
    }
}
