/*
 * Represents one ability a card can activate. It holds the turn taker controller, the card
 * controller, the ability key, the enumerator that runs the ability, its index on the card and its
 * card source. All of these are fixed at construction. The display text is looked up on the card
 * each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ActivatableAbility : IChoosableText
    {
        public ActivatableAbility(TurnTakerController ttc, CardController cardController, string abilityKey, IEnumerator abilityMethod, int abilityIndex, CardSource cardSource)
        {
            TurnTakerController = ttc;
            this.CardController = cardController;
            AbilityKey = abilityKey;
            Method = abilityMethod;
            Index = abilityIndex;
            CardSource = cardSource;
            // Computed once at construction. It is true when the card definition lists this
            // ability's index among its extra-confirmation indices. A null cardController throws
            // here.
            RequireExtraConfirmation = cardController.Card.Definition.ExtraConfirmationIndices.Contains(abilityIndex);
        }

        public TurnTakerController TurnTakerController { get; private set; }

        public CardController CardController { get; private set; }

        public string AbilityKey { get; private set; }

        public IEnumerator Method { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// Not cached. Each read asks the card for the text stored under AbilityKey.
        /// </summary>
        public string Description
        {
            get
            {
                return (CardController.Card.GetActivatableAbilityDescription(AbilityKey));
            }
        }

        public CardSource CardSource
        {
            get;
            private set;
        }

        public bool RequireExtraConfirmation
        {
            get;
            private set;
        }
    }
}
