/*
 * Sets a card's HP to an exact value rather than adding to it, records the change in the journal
 * and logs it. CardSource is optional here, and the journal gets a null card when it is missing.
 * AmountActuallyChanged holds the difference from the previous HP, counting missing HP as zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SetHPAction : GameAction
    {
        public SetHPAction(GameController gameController, Card hpGainer, int amount)
            : base(gameController)
        {
            HpGainer = hpGainer;
            Amount = amount;
        }

        public SetHPAction(CardSource cardSource, Card hpGainer, int amount) : this(cardSource.GameController, hpGainer, amount)
        {
            this.CardSource = cardSource;
        }

        public int Amount { get; set; }
        public Card HpGainer { get; set; }

        public int AmountActuallyChanged { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Computed before SetHitPoints, while the old value is still readable. HP 7 set to 10
            // gives 3, HP 7 set to 4 gives -3, and no HP set to 5 gives 5.
            AmountActuallyChanged = Amount - HpGainer.HitPoints.GetValueOrDefault(0);
            HpGainer.SetHitPoints(Amount);
            var associatedCard = CardSource == null ? null : CardSource.Card;
            GameController.Game.Journal.RecordSetHP(HpGainer, Amount, associatedCard);
            Log.Debug(LogName.Actions, String.Format("{0} caused {1}'s HP to be set to {2}.", SourceString, HpGainer.Title, Amount));
            yield return null;
        }
    }
}
