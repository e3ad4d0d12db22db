/*
 * Card that reduces damage dealt to itself by 1 and, while in play, blocks card draws for every
 * turn taker controller, because the predicate returns true for any controller passed to it.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class SwarmOfScarabsCardController : CardController
    {
        public SwarmOfScarabsCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            this.AddReduceDamageTrigger((Card c) => c == base.Card, 1);
            this.CannotDrawCards((TurnTakerController hero) => true);
        }

    }
}
