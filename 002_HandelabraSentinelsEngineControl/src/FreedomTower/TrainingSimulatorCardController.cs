/*
 * At the start of its owner's turn, the decision maker picks a villain turn taker whose trash
 * holds a target, then chooses a villain target from that trash to play. If exactly one villain
 * target sits across all villain trashes, a low-priority message naming it is sent first. If no
 * turn taker is selected, a message says there are no villain targets to put into play.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.FreedomTower
{
    public class TrainingSimulatorCardController : CardController
    {

        #region Constructors

        public TrainingSimulatorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        #endregion Constructors	

        #region Public Methods

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, PlayVillainTargetResponse, TriggerType.PlayCard);

        }

        #endregion Public Methods	
        #region Private Methods	



        private IEnumerator PlayVillainTargetResponse(PhaseChangeAction p)
        {
            
            // Counts villain targets in every villain trash. The message is sent only when the
            // count is exactly 1; two such cards produce no message.
            IEnumerable<Card> trashCards = FindCardsWhere(c => c.IsVillain && c.IsTarget && c.Location.IsVillain && c.Location.IsTrash);
            if (trashCards.Count() == 1)
            {                
                string message = String.Format("{0} moves {1} from the villain trash into play.", Card.Title, trashCards.First().Title);
                IEnumerator messageCoroutine = SendMessage(message, Priority.Low);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(messageCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(messageCoroutine);
                    yield return null;

                }
            }
            List<TurnTakerController> storedResults = new List<TurnTakerController>();
            // Offers only turn takers that are not incapacitated or out of the game and whose
            // trash holds at least one target card.
            IEnumerator coroutine = FindVillainTurnTakerController(DecisionMaker, SelectionType.PutIntoPlay, storedResults, tt => !tt.IsIncapacitatedOrOutOfGame && tt.Trash.Cards.Any(c =>c.IsTarget));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // When no turn taker is selected, the else branch reports that no villain trash has a
            // target.
            TurnTaker villain = GetSelectedTurnTaker(storedResults);
            if (villain != null)
            {
                // Only villain targets in the chosen turn taker's trash are offered. The string is
                // the text shown when none match.
                coroutine = SelectAndPlayCard(DecisionMaker, c => c.IsVillain && c.IsTarget && c.Location == villain.Trash, false, true, "There are no villain targets in " + villain.Trash.GetFriendlyName() + " to put into play.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                coroutine = SendMessage("There are no villain targets in any villain trash to put into play.", Priority.Low);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }

        }

        #endregion Private Methods	

        #region RCCs


        #endregion
    }
}
