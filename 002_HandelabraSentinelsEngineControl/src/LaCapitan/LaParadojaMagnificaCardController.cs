/*
 * Gives this card two triggers on its owner's turn: at the end it plays the top card of the
 * villain deck with a message, and at the start it shuffles the trash back into the deck.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class LaParadojaMagnificaCardController : CardController
    {
        public LaParadojaMagnificaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.PlayTheTopCardOfTheVillainDeckWithMessageResponse(p), TriggerType.PlayCard);
            
            // The start-of-turn shuffle runs before that turn's end-of-turn play, so the trash
            // cards are back in the deck when the top card is played.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.ShuffleTrashIntoDeck(TurnTaker), TriggerType.ShuffleTrashIntoDeck);
        }
    }
}
