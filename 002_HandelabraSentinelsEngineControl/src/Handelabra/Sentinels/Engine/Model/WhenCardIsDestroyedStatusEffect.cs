using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Does something when a card is destroyed
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class WhenCardIsDestroyedStatusEffect : ReflectionStatusEffect
    {
        /// <summary>
        /// Runs After the destruction and fires whether or not the destination afterwards can be
        /// changed. Callers can set PostDestroyDestinationMustBeChangeable to require that it can.
        /// </summary>
        public WhenCardIsDestroyedStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, HeroTurnTaker decisionMaker, Card cardSource) :
            base(cardWithMethod, methodToExecute, description, triggerTypes, cardSource)
        {
            CardDestroyedCriteria = new CardCriteria();
            BeforeOrAfter = BeforeOrAfter.After;
            DecisionMaker = decisionMaker;
            PostDestroyDestinationMustBeChangeable = false;
        }
        #region Properties (3)

        /// <summary>
        /// Criteria indicating when the triggering card becomes the destroyed card
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CardCriteria CardDestroyedCriteria { get; private set; }


        [Obfuscation(Exclude = true)]
        public HeroTurnTaker DecisionMaker { get; private set; }

        /// <summary>
        /// If true, this effect will only trigger if the post-destroy destination is changable.
        /// If false, only the destruction itself is important, even if the card stays destroyed. (Default).
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool PostDestroyDestinationMustBeChangeable { get; set; }

        #endregion

        #region Methods (2)

        // Public Methods (2) 

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            // The destroyed-card criteria hold card references of their own, so they have to be
            // remapped along with the base references.
            base.ReplaceReferences(fromCard, toCard);

            CardDestroyedCriteria.ReplaceReferences(fromCard, toCard);
        }

        public override string ToString()
        {
            // The text is the Description given by the caller.
            return string.Format("{0}", Description);
        }


        #endregion Methods
    }
}
