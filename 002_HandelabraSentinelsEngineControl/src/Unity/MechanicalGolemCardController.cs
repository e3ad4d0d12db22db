/*
 * Abstract base for golem cards: a golem in hand cannot be played during its owner's own play-card
 * phase, and a special string explains why in that case.
 */
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public abstract class MechanicalGolemCardController : CardController
    {
        public MechanicalGolemCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shown only after the game has started, while the card is out of play and the active
            // phase is this turn taker's play-card phase.
            SpecialStringMaker.ShowSpecialString(() => "This card cannot be played now because it is " + TurnTaker.Name + "'s play phase.").Condition = () => GameController.HasGameStarted && !Card.IsInPlay && GameController.ActiveTurnPhase.TurnTaker == TurnTaker && GameController.ActiveTurnPhase.Phase == Phase.PlayCard;
        }

        /// <summary>
        /// For a card in turn taker A's hand, A's play-card phase returns false, while A's draw
        /// phase or any phase of another turn taker returns true. Cards not in hand always return
        /// true.
        /// </summary>
        public override bool CanBePlayedInTurnPhase(TurnPhase turnPhase)
        {
            if (Card.IsInHand)
            {
                // Uses the owner of the card's current location rather than this controller's
                // TurnTaker.
                TurnTaker turnTaker = Card.Location.OwnerTurnTaker;
                return turnPhase.TurnTaker != turnTaker || turnPhase.Phase != Phase.PlayCard;
            }
            return true;
        }
    }
}
