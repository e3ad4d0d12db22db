/*
 * Sets up the villain at game start. It plays the card with identifier Condemnation, also plays
 * TomeOfTheUnknowable in advanced games, and then shuffles the villain deck. All coroutines are
 * created first and then run in that fixed order, either yielded to Unity or exhausted
 * synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ApostateTurnTakerController : TurnTakerController
    { 
        public ApostateTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController){}

        public override IEnumerator StartGame()
        {
            // One CardSource tied to the character card controller is shared by both plays and the
            // shuffle, so each action is attributed to it.
            CardSource source = new CardSource(this.CharacterCardController);
            Card card = TurnTaker.GetCardByIdentifier("Condemnation");
            IEnumerator play = GameController.PlayCard(this, card, true, null, false, null, null, false, default(bool?), null, null, false, false, true, source);
            IEnumerator playTome = null;
            // Only advanced games make playTome non-null, so the Tome is played only then.
            if (base.GameController.Game.IsAdvanced)
            {
                Card tome = TurnTaker.GetCardByIdentifier("TomeOfTheUnknowable");
                playTome = GameController.PlayCard(this, tome, true, null, false, null, null, false, default(bool?), null, null, false, false, true, source);
            }
            IEnumerator shuffle = GameController.ShuffleCards(this.TurnTaker.Deck, source);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(play);
                // The null check skips the Tome step in non-advanced games while keeping the other
                // two steps in the same order.
                if (playTome != null)
                    yield return this.GameController.StartCoroutine(playTome);
                // The shuffle runs last, after the starting cards have been played.
                yield return this.GameController.StartCoroutine(shuffle);
            }
            else
            {
                this.GameController.ExhaustCoroutine(play);
                if (playTome != null)
                    this.GameController.ExhaustCoroutine(playTome);
                this.GameController.ExhaustCoroutine(shuffle);
            }
        }
    }
 }
