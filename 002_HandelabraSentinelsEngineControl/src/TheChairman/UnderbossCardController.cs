/*
 * Abstract base for underboss cards. Each subclass sets a card identifier in its constructor. At
 * the end of its owner's turn, the card searches the owner's trash for a card with that identifier
 * and plays it. A special string shows how many such cards are in the trash.
 */
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public abstract class UnderbossCardController : ChairmanOperativeCardController
    {
        /// <summary>
        /// Must be set by the subclass constructor. The special string and the end-of-turn trigger
        /// read it later through lambdas, so assigning it after the base constructor has run still
        /// takes effect.
        /// </summary>
        protected string CardIdentifierToSearchForAtEndOfTurn { get; set; }
        public UnderbossCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.Identifier == CardIdentifierToSearchForAtEndOfTurn, () => GameController.FindCardsWhere((Card c) => c.Identifier == CardIdentifierToSearchForAtEndOfTurn).FirstOrDefault().Title), null);
        }

        public override void AddTriggers()
        {
            // At the end of the turn, search the trash for a copy of the identified card and play it.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker,
                (PhaseChangeAction p) => PlayCardFromLocation(TurnTaker.Trash, CardIdentifierToSearchForAtEndOfTurn),
                TriggerType.PlayCard);
        }
    }
}
