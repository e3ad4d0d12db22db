/*
 * Base for status effects about playing cards. It pairs a card criteria that must match cards with
 * a turn-taker criteria; both are created in the constructor and have private setters.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class PlayCardStatusEffect : StatusEffect
    {
        public PlayCardStatusEffect()
        {
            CardCriteria = new CardCriteria();
            CardCriteria.MustBeCard = true;

            TurnTakerCriteria = new TurnTakerCriteria();
        }

        [Obfuscation(Exclude = true)]
        public CardCriteria CardCriteria { get; private set; }

        [Obfuscation(Exclude = true)]
        public TurnTakerCriteria TurnTakerCriteria { get; private set; }

        /// <summary>
        /// Only the card criteria is retargeted; the turn-taker criteria is left as it is.
        /// </summary>
        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);

            CardCriteria.ReplaceReferences(fromCard, toCard);
        }
    }
}
