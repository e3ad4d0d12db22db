/*
 * Sets up this turn taker when the game starts. It first puts the card with identifier
 * "GeneticallyFusedPhysique" into play, then puts one card matching IsDevice into play, using the
 * PutCardIntoPlay_ShuffleDeck helpers. The device step only begins after the first step has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class BaronBladeTeamTurnTakerController : TurnTakerController
    {
        public BaronBladeTeamTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            // The identifier string has to match a card in this turn taker's deck for the lookup
            // to find it.
            IEnumerator coroutine = this.PutCardIntoPlay_ShuffleDeck("GeneticallyFusedPhysique");
            // The count of 1 means a single card matching IsDevice is put into play.
            IEnumerator putDeviceIntoPlayCoroutine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsDevice, "device"), 1);
            
            if(this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                yield return this.GameController.StartCoroutine(putDeviceIntoPlayCoroutine);
            } 
            else 
            {
                // Without Unity coroutines, both steps run to completion here in order, and then
                // one null is yielded.
                this.GameController.ExhaustCoroutine(coroutine);
                this.GameController.ExhaustCoroutine(putDeviceIntoPlayCoroutine);
                yield return null;
            }
        }
    }
}
