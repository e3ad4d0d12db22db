/*
 * Sets up the villain at game start by putting H cards that match the ongoing criterion from the
 * deck into play and shuffling the deck.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class IronLegacyTurnTakerController : TurnTakerController
    {
        #region Constructors

        public IronLegacyTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }
        #endregion Constructors
        
        #region Public Methods

        public override IEnumerator StartGame()
        {
            IEnumerator coroutine;
            // With H = 4, four ongoing cards are in play before the first turn begins.
            coroutine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), this.H);
            // Either hands the coroutine to Unity, or runs it to completion and yields once, so
            // setup is finished before StartGame ends.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        #endregion Public Methods
    }
}
