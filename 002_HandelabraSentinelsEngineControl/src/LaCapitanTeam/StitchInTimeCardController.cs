/*
 * Gives this card's turn taker an immediate full turn when this card is destroyed. The card also
 * destroys itself at the end of the environment turn, so the extra turn arrives then if nothing
 * destroys the card sooner.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class StitchInTimeCardController : CardController
    {
        public StitchInTimeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            this.AddAfterDestroyedAction((GameAction a) => TakeExtraVillainTurnResponse());
            // Self-destruction goes through the after-destroyed action above, so it also grants
            // the full turn.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt.IsEnvironment, (PhaseChangeAction p) => DestroyCard(this.Card), TriggerType.DestroyCard);
        }

        public IEnumerator TakeExtraVillainTurnResponse()
        {
            //WHEN THIS CARD IS DESTROYED, THE VILLAIN TAKES A FULL TURN NOW
            var takeTurn = TakeAFullTurnNow(this.TurnTakerController);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(takeTurn);
            }
            else
            {
                this.GameController.ExhaustCoroutine(takeTurn);
                yield return null;
            }
        }
    }
}
