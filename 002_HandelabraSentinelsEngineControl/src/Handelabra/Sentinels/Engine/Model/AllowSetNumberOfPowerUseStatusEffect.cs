/*
 * Grants a turn taker extra power uses as a phase-change status effect. The constructor sets the
 * inherited from-phase criteria to the UsePower phase and makes the effect act before that change.
 * TurnTakerCriteria and UsePowerCriteria narrow whose powers, and which card's powers, get Amount
 * extra uses. ToString builds player-facing text, and ReplaceReferences keeps the card criteria
 * pointing at a swapped-in card.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Status effect for allowing a power to be used a set number of extra times.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class AllowSetNumberOfPowerUseStatusEffect : PhaseChangeStatusEffect
    {
        #region Constructors (1)

        public AllowSetNumberOfPowerUseStatusEffect(int amount)
        {
            TurnTakerCriteria = new TurnTakerCriteria();
            UsePowerCriteria = new UsePowerCriteria();
            Amount = amount;
            // Ties the effect to the UsePower phase; with Before on the next line, it applies
            // ahead of that phase change rather than after it.
            FromTurnPhaseCriteria.Phase = Phase.UsePower;
            BeforeOrAfter = BeforeOrAfter.Before;
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Determines which turn taker has their power adjusted.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public TurnTakerCriteria TurnTakerCriteria { get; private set; }

        /// <summary>
        /// Determines which card's powers are adjusted.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public UsePowerCriteria UsePowerCriteria { get; private set; }

        /// <summary>
        /// Amount of extra uses.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int Amount { get; private set; }

        #endregion Properties

        #region Methods (2)

        // Public Methods (2) 

        public override string ToString()
        {
            // Picks the unit: Amount 1 gives "1 extra time", and any other value, 0 included,
            // gives "times".
            string timeString = Amount == 1 ? "time" : "times";

            string description = string.Format("{0} may use a power {1} extra {2} this turn.", TurnTakerCriteria.ToString(), Amount, timeString);

            // When a specific card is set and its definition body has a first entry, that entry
            // replaces the generic sentence. For example, Amount 2 reads "<first body entry> may
            // be used 2 times this turn."; each null check guards one step of the chain.
            if (UsePowerCriteria.IsSpecificCard != null
                && UsePowerCriteria.IsSpecificCard.Definition.Body != null
                && UsePowerCriteria.IsSpecificCard.Definition.Body.FirstOrDefault() != null)
            {
                description = string.Format("{0} may be used {1} {2} this turn.", UsePowerCriteria.IsSpecificCard.Definition.Body.FirstOrDefault(), Amount, timeString);
            }

            return description;
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            // The base call comes first, then this class's own power criteria are updated.
            base.ReplaceReferences(fromCard, toCard);
            UsePowerCriteria.ReplaceReferences(fromCard, toCard);
        }

        #endregion Methods
    }
}
