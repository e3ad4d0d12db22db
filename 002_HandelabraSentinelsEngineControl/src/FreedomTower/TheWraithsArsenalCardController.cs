/*
 * At the start of its owner's turn, each player draws a card. The draws are then passed to
 * DidDrawCards together with the number of heroes who are not incapacitated or out of the game. If
 * it returns true, this card destroys itself.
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
    public class TheWraithsArsenalCardController : CardController
    {

        #region Constructors

        public TheWraithsArsenalCardController(Card card, TurnTakerController turnTakerController)
         :base(card, turnTakerController)
        {
        }

        #endregion		

        #region Public Methods
        public override void AddTriggers()
        {
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DrawCardResponse), TriggerType.DrawCard);
        }
        #endregion Public Methods	

        #region Private Methods
        private IEnumerator DrawCardResponse(PhaseChangeAction phaseChange)
        {
            List<DrawCardAction> storedResults = new List<DrawCardAction>();
            // The draw actions are collected in storedResults so they can be checked afterwards.
            IEnumerator coroutine = base.EachPlayerDrawsACard(null, true, true, storedResults, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Counts heroes who are not incapacitated or out of the game, after the draws. For
            // example, four heroes with one incapacitated gives numHeroes = 3.
            int numHeroes = GameController.FindHeroTurnTakerControllers().Where(ttc => !ttc.IsIncapacitatedOrOutOfGame).Count();
            if (DidDrawCards(storedResults, numHeroes))
            {
                // Destroys this card itself.
                coroutine = base.DestroyCard(base.Card);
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
            
            yield break;
            
        }
        #endregion Private Methods	


        #region RCCs


        #endregion
    }
}
