/*
 * Status effect that skips start-of-turn or end-of-turn effects, optionally only for cards
 * matching a criteria. The phase defaults to End and the criteria start empty. Reference
 * replacement and implicit expiry both pass through to the criteria, and ToString builds a "Skip
 * ... effects" sentence from the phase and the criteria.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class PreventPhaseEffectStatusEffect : StatusEffect
    {
        /// <summary>
        /// Calling the constructor with no argument gives an end-of-turn effect.
        /// </summary>
        public PreventPhaseEffectStatusEffect(Phase phase = Phase.End) : base()
        {
            this.StartOrEndPhase = phase;
            this.CardCriteria = new CardCriteria();
        }

        [Obfuscation(Exclude = true)]
        public CardCriteria CardCriteria { get; private set; }

        [Obfuscation(Exclude = true)]
        public Phase StartOrEndPhase { get; private set; }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            this.CardCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override void CreateImplicitExpiryConditions()
        {
            base.CreateImplicitExpiryConditions();
            // After the base conditions, expiry is added only when the criteria names one specific
            // card that is a target; the effect then ends when that card leaves play.
            if (this.CardCriteria.IsSpecificCard != null)
            {
                if (this.CardCriteria.IsSpecificCard.IsTarget)
                {
                    UntilTargetLeavesPlay(this.CardCriteria.IsSpecificCard);
                }
            }
        }

        public override string ToString()
        {
            string phase = "";
            // A phase other than Start or End leaves the phase text empty.
            switch (this.StartOrEndPhase)
            {
                case Phase.Start:
                    phase = "Start of Turn";
                    break;
                case Phase.End:
                    phase = "End of Turn";
                    break;
            }
            string forWho = "";
            // With no criteria the suffix stays empty, so End gives "Skip End of Turn effects.".
            if (CardCriteria.HasCriteria)
            {
                forWho = " for ";
                // A specific card gives " for <title>". Otherwise the whole suffix is replaced by
                // the criteria's own text.
                if (CardCriteria.IsSpecificCard != null)
                {
                    forWho += CardCriteria.IsSpecificCard.Title;
                }
                else
                {
                    forWho = CardCriteria.ToString();
                }
            }
            return string.Format("Skip " + phase + " effects" + forWho + ".");
        }
    }
}
