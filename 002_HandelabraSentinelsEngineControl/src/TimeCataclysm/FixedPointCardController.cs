/*
 * While in play, this card makes every other card indestructible, and at the start of its owner's
 * turn it destroys itself.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    public class FixedPointCardController : CardController
    {
        public FixedPointCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            // Only this card is left destructible, which is what lets the start-of-turn trigger
            // remove it.
            return card != this.Card;
        }

        public override void AddTriggers()
        {
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.DestroyCard(this.Card, false, null, null, null, null, null, null), TriggerType.DestroyCard);
            // Once this card is gone, cards that could not be destroyed earlier are checked again
            // and destroyed if they should be.
            this.AddAfterLeavesPlayAction((GameAction g) => this.DestroyAnyCardsThatShouldBeDestroyed(), TriggerType.DestroyCard);
        }
    }
}
