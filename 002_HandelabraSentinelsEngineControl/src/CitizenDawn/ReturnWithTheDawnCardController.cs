/*
 * At the end of its owner's turn, announces and then revives a Citizen card from the owner's
 * trash. The trash is checked first so the message can say whether there is anything to bring
 * back, and the revive step is skipped when there is not.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class ReturnWithTheDawnCardController : CardController
    {
        public ReturnWithTheDawnCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => BringCitizenBackResponse(p), TriggerType.PlayCard);
        }
        public override IEnumerator Play()
        {
            yield return null;
        }
        private IEnumerator BringCitizenBackResponse(PhaseChangeAction phaseChange)
        {
            // The defaults assume a Citizen is in the trash; both are changed below when none is
            // found.
            bool tryPlaying = true;
            string message = Card.Title + " plays a Citizen card from the Trash.";
            // Only this turn taker's trash is checked.
            if (!TurnTaker.Trash.Cards.Any(c => c.IsCitizen))
            {
                tryPlaying = false;
                message = "There are no citizen cards in Citizen Dawn's trash for her to play.";
            }
            // The message is sent in both cases, so players see the outcome before any card moves.
            IEnumerator messageE = GameController.SendMessageAction(message, Priority.Medium, GetCardSource(), null, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(messageE);
            }
            else
            {
                GameController.ExhaustCoroutine(messageE);
                yield return null;
            }
            if (tryPlaying)
            {
                // Runs only when at least one Citizen was found; the choice among several is left
                // to ReviveCardFromTrash.
                IEnumerator playE = ReviveCardFromTrash((Card c) => c.IsCitizen);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playE);
                }
                else
                {
                    GameController.ExhaustCoroutine(playE);
                    yield return null;
                }
            }
        }
    }
}
