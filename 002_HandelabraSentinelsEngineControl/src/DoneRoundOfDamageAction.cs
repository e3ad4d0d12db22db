/*
 * Marks the end of a round of damage made up of the given DealDamageActions and stamps it with a
 * sequence number taken from a counter shared by every instance.
 */
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class DoneRoundOfDamageAction : GameAction
    {
        public DoneRoundOfDamageAction(GameController gameController, IEnumerable<DealDamageAction> dealDamageActions) 
            : base(gameController)
        {
            DealDamageActions = dealDamageActions;
        }

        public DoneRoundOfDamageAction(CardSource cardSource, IEnumerable<DealDamageAction> dealDamageActions) : this(cardSource.GameController, dealDamageActions)
        {
            this.CardSource = cardSource;
        }

        public IEnumerable<DealDamageAction> DealDamageActions { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Post-increment, so the first action to succeed gets 0, the next gets 1, and so on;
            // the counter is static, so it keeps counting across every game in the process and
            // nothing here resets it.
            RoundIndex = TotalRoundIndex++;
            yield return null;
        }

        public int RoundIndex { get; private set; }

        private static int TotalRoundIndex = 0;
    }
}
