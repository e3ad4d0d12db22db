/*
 * Adds one trigger that, at the end of this card's own turn taker's turn, discards the top card of
 * a deck reached through the decision maker.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.ErmineTeam
{
    public class ConstantPrattleCardController : CardController
    {
        public ConstantPrattleCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The deck comes from applying tt => tt.Deck to the turn taker the empty-predicate
            // LinqTurnTakerCriteria admits, and the count of 1 takes exactly one card.
            base.AddEndOfTurnTrigger((tt) => tt == base.TurnTaker, (PhaseChangeAction p) => base.DiscardTopCards(base.DecisionMaker, new LinqTurnTakerCriteria(), (TurnTaker tt) => tt.Deck, 1, null, null, null, null, base.TurnTaker), TriggerType.DiscardCard, null);


        }
    }
}
