/*
 * At the end of its owner's turn, has each player look at the top card of their deck and either
 * put it back or discard it, using the inherited helper.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.FreedomTower
{
    public class DrStinsonsSecondaryLabCardController : CardController
    {

        #region Constructors	

        public DrStinsonsSecondaryLabCardController(Card card, TurnTakerController turnTakerController)
         :base(card, turnTakerController)
        {
        }

        #endregion		

        #region Public Methods	
        public override void AddTriggers()
        {

            // Fires only at the end of this card's own turn taker's turn. The phase-change
            // argument is ignored, and RevealCard is the trigger type given to the engine.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker,p=>EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt(), TriggerType.RevealCard);

        }
        #endregion Public Methods	

        #region RCCs


        #endregion
    }
}
