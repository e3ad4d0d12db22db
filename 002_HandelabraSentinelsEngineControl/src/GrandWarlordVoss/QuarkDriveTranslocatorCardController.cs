using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
    /// <summary>
    /// Lets one minion entering play set off one extra villain card play per turn, tracked by a
    /// per-turn card property.
    /// </summary>
    public class QuarkDriveTranslocatorCardController : CardController
    {
        public QuarkDriveTranslocatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        private const string HasPlayedExtraMinion = "HasPlayedExtraMinion";

        /// <summary>
        /// If minions were already played this turn when this card arrives, the flag is set so its
        /// trigger does nothing for the rest of this turn.
        /// </summary>
        public override IEnumerator Play()
        {
            // If this is not Voss' first minion this turn
            if (Journal.NumberOfMinionCardsPlayedThisTurn() > 0)
            {
                // The "RealAction" form leaves the flag unset during simulated or preview passes.
                SetCardPropertyToTrueIfRealAction(HasPlayedExtraMinion);
            }

            yield break;
        }

        /// <summary>
        /// Trigger order matters: the flag is checked before the response sets it, so a minion
        /// played by the response itself cannot chain into another play.
        /// </summary>
        public override void AddTriggers()
        {
            // When any minion enters play, unless Voss has played an extra minion this turn:
            AddTargetEntersPlayTrigger((Card c) => c.IsMinion &&
                !HasBeenSetToTrueThisTurn(HasPlayedExtraMinion), PlayTopCardResponse, TriggerType.PlayCard, TriggerTiming.After);
        }

        /// <summary>
        /// The flag is set before the play, so a minion revealed by this play finds the trigger
        /// already spent for the turn.
        /// </summary>
        private IEnumerator PlayTopCardResponse(Card c)
        {
            SetCardPropertyToTrueIfRealAction(HasPlayedExtraMinion);

            // "{VossName} plays the top card of the villain deck."
            IEnumerator playTopCard = PlayTheTopCardOfTheVillainDeckWithMessageResponse(null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playTopCard);
            }
            else
            {
                GameController.ExhaustCoroutine(playTopCard);
            }

            yield break;
        }
    }
}
