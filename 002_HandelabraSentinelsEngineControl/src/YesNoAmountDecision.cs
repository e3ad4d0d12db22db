/*
 * A yes/no decision that also carries an optional amount and an UpTo flag, for questions about a
 * quantity; everything else comes from YesNoDecision.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class YesNoAmountDecision : YesNoDecision
    {
        public YesNoAmountDecision(GameController gameController, HeroTurnTakerController hero, SelectionType type,
            int? amount, bool upTo = false, bool requireUnanimous = false,
            GameAction action = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, hero, type, requireUnanimous, action, associatedCards, cardSource)
        {
            this.Amount = amount;
            this.UpTo = upTo;
            RequireUnanimous = requireUnanimous;
        }

        /// <summary>
        /// Nullable, so a question may carry no amount at all.
        /// </summary>
        public int? Amount { get; private set; }

        public bool UpTo { get; set; }
    }
}
