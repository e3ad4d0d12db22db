/*
 * When played, destroys every Level card other than itself. While in play, the first time a target
 * enters play each turn, it plays the top card of the environment deck. A per-turn card property
 * records that this has happened; both the trigger's criteria and the status text read it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
    public class BerthCardController : CardController
    {
        /// <summary>
        /// Key of the per-turn property that marks the trigger as used this turn.
        /// </summary>
        private const string FirstTimeEnteredPlay = "FirstTimeEnteredPlay";

        #region Constructors	

        public BerthCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The status text is shown only while this card is in play with game text.
            this.SpecialStringMaker.ShowIfElseSpecialString(() => this.HasBeenSetToTrueThisTurn(FirstTimeEnteredPlay), () => "A target has already entered play this turn.", () => "A target has not yet entered play this turn.").Condition = () => this.Card.IsInPlayAndHasGameText;
        }

        #endregion		
        #region Public Methods
        public override IEnumerator Play()
        {

            // Level cards are destroyed, excluding this card.
            IEnumerator coroutine = this.DestroyCards(this.DecisionMaker, (Card c) => c.IsLevel && c != base.Card, false, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;

        }
        public override void AddTriggers()
        {
            // The criteria ignore which target entered and test only the flag. The response runs
            // after the target enters, and stops firing once the flag is set.
            this.AddTargetEntersPlayTrigger((Card c) => !this.HasBeenSetToTrueThisTurn(FirstTimeEnteredPlay), (Card c) => PlayTopCardResponse(c), TriggerType.PlayCard, TriggerTiming.After, false, false);
        }

        private IEnumerator PlayTopCardResponse(Card c)
        {
            // Sets the flag before playing the environment card, so a target that card brings into
            // play does not fire this response again in the same turn.
            base.SetCardPropertyToTrueIfRealAction(FirstTimeEnteredPlay);
            // Both coroutines are created here. The message runs to completion before the
            // environment card is played.
            IEnumerator message = base.SendMessage(base.Card.Title + " plays the top card of the environment deck...", Priority.High, null, true);
            IEnumerator coroutine = base.PlayTheTopCardOfTheEnvironmentDeckResponse(null);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(message);
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(message);
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        #endregion Public Methods	


        #region Private Methods	


        #endregion Private Methods	

        #region RCCs


        #endregion
    }
}
