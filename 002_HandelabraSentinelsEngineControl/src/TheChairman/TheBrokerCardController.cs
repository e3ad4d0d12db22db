using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Underboss that recycles the named card and adds an extra villain play each turn.
    /// </summary>
    public class TheBrokerCardController : UnderbossCardController
    {
        public TheBrokerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

            CardIdentifierToSearchForAtEndOfTurn = "Informant";

        }

        public override void AddTriggers()
        {
            // At the start of the turn, play the top card of the villain deck.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTheTopCardOfTheVillainDeckResponse, TriggerType.PlayCard);

            // Added after the start-of-turn trigger, keeping the base end-of-turn replay.
            base.AddTriggers();

        }
    }
}
