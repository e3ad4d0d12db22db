/*
 * When played, reveals cards from the environment deck, puts a revealed Structure or Level card
 * into play, and discards the rest. Then the card destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
    public class MDPTurboliftCardController : CardController
    {

        #region Constructors	

        public MDPTurboliftCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        #endregion
        #region Public Methods	
        public override IEnumerator Play()
        {
            // The criteria accept a card that is either a Structure or a Level; "structure or
            // level" is the description text for that criteria.
            IEnumerator coroutine = this.RevealCards_PutSomeIntoPlay_DiscardRemaining(this.TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsStructure || c.IsLevel, "structure or level", true, false), true, null, null, null, false, 1);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
            }
            
            // The card destroys itself only after the reveal step has finished.
            coroutine = this.DestroyCard(base.Card);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
        #endregion Public Methods	


        #region Private Methods	


        #endregion Private Methods	
    }
}
