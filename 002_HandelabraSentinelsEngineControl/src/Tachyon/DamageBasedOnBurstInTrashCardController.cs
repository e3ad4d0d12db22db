/*
 * Tracks burst cards in this turn taker's trash. The constructor makes the card show their count
 * at all times, through an always-true condition, and a private helper returns the same count
 * directly.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class DamageBasedOnBurstInTrashCardController : CardController
    {
        public DamageBasedOnBurstInTrashCardController(Card card, TurnTakerController turnTakerController)
        : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsBurst, "burst", true, false, null, null), () => true);
        }

        private int GetNumberOfBurstCardsInTachyonsTrash()
        {
            // Returns 0 when the trash is empty or holds no burst cards.
            return base.TurnTaker.Trash.Cards.Where((Card card) => card.IsBurst).Count<Card>();
        }
    }
}
