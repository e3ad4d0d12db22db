/*
 * When played, this card plays the top card of each other active villain team member's deck in
 * turn order, and then gives villain cards 1 HP. The heal runs after those plays, so villain
 * targets that enter play from them also match.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class OldTricksNewAlliesCardController : CardController
    {
        public OldTricksNewAlliesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The filter leaves out this turn taker's own controller and any incapacitated or
            // out-of-game turn takers. this.TurnTaker is passed as the reference point for turn
            // order, and isPutIntoPlay: false asks for a play rather than a put-into-play.
            IEnumerator coroutine = this.PlayTopCardOfEachDeckInTurnOrder(ttc => 
                ttc.IsVillainTeam && ttc != this.TurnTakerController && !ttc.TurnTaker.IsIncapacitatedOrOutOfGame,
                this.TurnTaker,
                isPutIntoPlay: false);
            
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } else {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
    
            // Every card matching IsVillain gets 1 HP through the decision maker.
            coroutine = this.GainHP(this.DecisionMaker, (Card c) => c.IsVillain, 1);
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
