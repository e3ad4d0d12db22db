/*
 * A game action that, on success, raises how many times a card's power may be used and logs the
 * change; the constructor taking a card source also records which card caused it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class IncreasePowerNumberOfUsesAction : GameAction
    {
        public int AmountToIncrease { get; set; }
        public Power Power { get; set; }

        public IncreasePowerNumberOfUsesAction(GameController gameController, Power power, int amount) : base(gameController)
        {
            this.Power = power;
            this.AmountToIncrease = amount;
        }

        public IncreasePowerNumberOfUsesAction(CardSource cardSource, Power power, int amount) : this(cardSource.GameController, power, amount)
        {
            this.CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // The amount is added rather than assigned, so a negative amount lowers the count.
            this.Power.NumberOfUses += AmountToIncrease;

            Log.Debug(LogName.PowerUsageLog, string.Format("{0} increased the number of times the power on {1} may be used by {2}.", this.SourceString, this.Power.CardController.Card.Title, AmountToIncrease));
            
            yield return null;
        }
    }
}
