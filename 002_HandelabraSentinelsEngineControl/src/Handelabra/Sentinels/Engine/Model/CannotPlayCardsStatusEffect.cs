/*
 * Describes a play-card status effect that forbids playing cards, naming who is blocked and what
 * they cannot play.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CannotPlayCardsStatusEffect : PlayCardStatusEffect
    {
        public CannotPlayCardsStatusEffect()
        {
        }

        public override string ToString()
        {
            string text = "";

            // A native deck wins: a sub-deck is named by itself and any other deck by its owner.
            // Otherwise turn-taker criteria name the subject, or it stays empty.
            if (CardCriteria.NativeDeck != null)
            {
                if (CardCriteria.NativeDeck.IsSubDeck)
                {
                    text = CardCriteria.NativeDeck.GetFriendlyName();
                }
                else
                {
                    text = CardCriteria.NativeDeck.OwnerTurnTaker.Name;
                }
            }
            else if (TurnTakerCriteria.HasCriteria && CardCriteria.NativeDeck == null)
            {
                text = TurnTakerCriteria.ToString();
            }          

            return (String.Format("{0} cannot play {1}.", text, CardCriteria)).TrimExtraSpaces();
        }
    }
}
