/*
 * At the end of its owner's turn, moves the top card of a trash back onto its deck. This happens
 * once for each turn taker that is neither incapacitated nor out of the game and whose trash is
 * not empty.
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
    public class IroncladMaintenanceBayCardController : CardController
    {

        #region Constructors	

        public IroncladMaintenanceBayCardController(Card card, TurnTakerController turnTakerController)
         :base(card, turnTakerController)
        {
        }
        #endregion		

        #region Public Methods
        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, MoveTrashResponse, TriggerType.MoveCard);
        }


        #endregion Public Methods	


        #region Private Methods	
        private IEnumerator MoveTrashResponse(PhaseChangeAction p)
        {            
            // The filter skips empty trashes, so TopCard is always read from a trash that holds at
            // least one card. Exactly one card is moved per qualifying turn taker. For example,
            // with three such trashes, three moves happen one after another.
            foreach (TurnTaker t in FindTurnTakersWhere(tt => !tt.IsIncapacitatedOrOutOfGame && tt.Trash.Cards.Count() > 0))
            {
                IEnumerator coroutine = MoveCard(t.Trash.TopCard, t.Deck, true, false, false, true, true);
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
