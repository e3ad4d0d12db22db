/*
 * Status effect that runs a named method on a card, through the reflection base, when HP gain
 * matches its source and target criteria. Its timing is Before, and its decision maker may be any
 * turn taker, not only a hero.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OnGainHPStatusEffect : ReflectionStatusEffect
    {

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
        public TurnTaker DecisionMaker
        {
            get;
            private set;
        }

        public OnGainHPStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, TurnTaker decisionMaker, Card cardSource)
            : base(cardWithMethod, methodToExecute, description, triggerTypes, cardSource)
        {
            // Both criteria start empty, so they are never null when ReplaceReferences reads them.
            this.SourceCriteria = new CardCriteria();
            this.TargetCriteria = new CardCriteria();
            BeforeOrAfter = BeforeOrAfter.Before;
            this.DecisionMaker = decisionMaker;
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            // Source and then target criteria are updated after the base, so every card reference
            // this effect holds follows the replacement.
            SourceCriteria.ReplaceReferences(fromCard, toCard);
            TargetCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override string ToString()
        {
            // Displays only the description given at construction.
            return string.Format("{0}", Description);
        }
    }
}
