/*
 * Phase-change status effect that lets a turn taker take as many phase actions as there are cards
 * matching AmountBasedOnNumberOfMatchingCardsCriteria. The inherited to-phase criteria pick both
 * the action wording and the turn taker named. The to-phase expiry criteria decide whether "this
 * turn" is added. ReplaceReferences keeps the card criteria current after a card swap.
 */
using System;
using System.Reflection;

namespace Handelabra.Sentinels.Engine.Model
{
    /// <summary>
    /// Sets the action count base for a PlayCardStatusEffect or UsePowerStatusEffect
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class SetPhaseActionCountBaseStatusEffect : PhaseChangeStatusEffect
    {
        public SetPhaseActionCountBaseStatusEffect()
        {
            // Created empty so that ToString and ReplaceReferences can use it without a null
            // check; the public setter can replace it.
            AmountBasedOnNumberOfMatchingCardsCriteria = new CardCriteria();
        }

        /// <summary>
        /// Amount as equal to the number of cards matching these criteria
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CardCriteria AmountBasedOnNumberOfMatchingCardsCriteria { get; set; }


        public override string ToString()
        {
            string description = "do as many actions";
            // An unset phase, or any phase other than these three, keeps the generic "do as many
            // actions".
            if (ActualToTurnPhaseCriteria.Phase.HasValue)
            {
                Phase phase = ActualToTurnPhaseCriteria.Phase.Value;
                if (phase == Phase.PlayCard)
                {
                    description = "play as many cards";
                }
                else if (phase == Phase.UsePower)
                {
                    description = "use as many powers";
                }
                else if (phase == Phase.DrawCard)
                {
                    description = "draw as many cards";
                }
            }
            // Without a target turn taker the description is empty.
            if (ActualToTurnPhaseCriteria.TurnTaker != null)
            {
                string than = "there are";
                TurnTaker tt = ActualToTurnPhaseCriteria.TurnTaker;
                // Owner wording: no owner gives "there are", the same turn taker gives "they
                // have", and another owner gives "<owner> has".
                if (AmountBasedOnNumberOfMatchingCardsCriteria.OwnedBy != null)
                {
                    if (AmountBasedOnNumberOfMatchingCardsCriteria.OwnedBy == tt)
                    {
                        than = "they have";
                    }
                    else
                    {
                        than = (AmountBasedOnNumberOfMatchingCardsCriteria.OwnedBy + " has");
                    }

                }

                string limitstring = "";
                // Adds " this turn" when the expiry excludes that same turn taker. For example: "X
                // may play as many cards this turn as they have <criteria>."
                if (ToTurnPhaseExpiryCriteria.NotTurnTaker == tt)
                {
                    limitstring = " this turn";
                }

                return (tt.Name + " may " + description + limitstring + " as " + than + " " + AmountBasedOnNumberOfMatchingCardsCriteria.ToString() + ".");
            }
            return "";
        }

        public override void ReplaceReferences(Card fromCard, Card toCard)
        {
            base.ReplaceReferences(fromCard, toCard);
            AmountBasedOnNumberOfMatchingCardsCriteria.ReplaceReferences(fromCard, toCard);
        }
    }
}
