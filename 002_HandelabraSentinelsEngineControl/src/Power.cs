/*
 * Describes one usable power: the hero and card controller that offer it, the coroutine that
 * carries it out, its index on the card, and the card source that made it available. Title and
 * IsInnatePower are worked out from the card source, which tells a power on its own card apart
 * from one that another card contributed or allowed. Each instance gets its own GUID, so powers
 * that otherwise look the same stay distinct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class Power : IChoosableText
    {
        public Power(HeroTurnTakerController hero, CardController cardControllerWithPower, string description, IEnumerator powerMethod, int powerIndex, CardController copiedFromCardController, CardSource cardSource)
        {
            this.TurnTakerController = hero;
            this.CardController = cardControllerWithPower;
            this.Description = description;
            this.Method = powerMethod;
            this.Index = powerIndex;
            this.NumberOfUses = 1; // It's always at least one
            this.IsContributionFromCardSource = false;   // Almost always the case
            this.CopiedFromCardController = copiedFromCardController;
            this.CardSource = cardSource;
            // Extra confirmation is required when the card definition lists this power's index
            // among its ExtraConfirmationIndices.
            this.RequireExtraConfirmation = cardControllerWithPower.Card.Definition.ExtraConfirmationIndices.Contains(powerIndex);

            // A new GUID is made on every construction, so two Power objects for the same card and
            // index still differ in InstanceIdentifier and in ToString.
            this.InstanceIdentifier = Guid.NewGuid();
        }

        public CardController CardController { get; private set; }

        public string Description { get; private set; }

        public TurnTakerController TurnTakerController { get; set; }

        public int Index { get; private set; }

        /// <summary>
        /// Starts at 1 and can be set, so a caller can raise the number of uses.
        /// </summary>
        public int NumberOfUses { get; set; }

        public IEnumerator Method { get; set; }

        public CardSource CardSource { get; set; }

        public bool RequireExtraConfirmation { get; private set; }

        public string Title
        {
            get
            {
                string title = this.CardController == null ? "null" : this.CardController.CardWithoutReplacements.Title;
                // When the card source's card differs from the power's card, the title names that
                // other card. It reads "contributed by" if IsContributionFromCardSource is set and
                // "allowed by" otherwise. Both sides are compared through CardWithoutReplacements.
                if (this.CardController.CardWithoutReplacements != this.CardSource.CardController.CardWithoutReplacements)
                {
                    title += this.IsContributionFromCardSource ? " (contributed by " + this.CardSource.CardController.CardWithoutReplacements.Title + ")" : " (allowed by " + this.CardSource.CardController.CardWithoutReplacements.Title + ")";
                }

                return title;
            }
        }

        public bool IsContributionFromCardSource { get; set; }

        /// <summary>
        /// Innate means that the card source's card, not the power's own card, is a hero character
        /// card, and that the power is not marked as a contribution.
        /// </summary>
        public bool IsInnatePower
        {
            get
            {
                if (this.CardSource.Card.IsHeroCharacterCard &&
                    !IsContributionFromCardSource)
                    return true;

                return false;
            }
        }

        public Guid InstanceIdentifier { get; private set; }

        /// <summary>
        /// Only applies if this power is being copied by another power
        /// </summary>
        public CardController CopiedFromCardController { get; private set; }

        public override string ToString()
        {
            string turnTakerName = this.TurnTakerController == null ? "null" : this.TurnTakerController.Name;
            return String.Format("Power: {0} uses the power on {1} at index {2}: {3} (ID: {4})", turnTakerName, this.Title, this.Index, this.Description, this.InstanceIdentifier);
        }
    }
}
