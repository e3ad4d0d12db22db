using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Apostate
{
    public class ApostateTurnTakerController : TurnTakerController
    { 
        public ApostateTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController){}

        /// <summary>
        /// Setup puts Condemnation into play, and in advanced mode also the Tome, before shuffling
        /// the deck.
        /// </summary>
        public override IEnumerator StartGame()
        {
            CardSource source = new CardSource(this.CharacterCardController);
            Card card = TurnTaker.GetCardByIdentifier("Condemnation");
            IEnumerator play = GameController.PlayCard(this, card, true, null, false, null, null, false, default(bool?), null, null, false, false, true, source);
            IEnumerator play2 = null;
            // Only advanced games make play2 non-null, so the Tome is played only then.
            if (base.GameController.Game.IsAdvanced)
            {
                Card card2 = TurnTaker.GetCardByIdentifier("TomeOfTheUnknowable");
                play2 = GameController.PlayCard(this, card2, true, null, false, null, null, false, default(bool?), null, null, false, false, true, source);
            }
            // The shuffle runs last, after both setup cards have left the deck.
            IEnumerator shuffle = GameController.ShuffleCards(this.TurnTaker.Deck, source);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(play);
                if (play2 != null)
                    yield return this.GameController.StartCoroutine(play2);
                yield return this.GameController.StartCoroutine(shuffle);
            }
            else
            {
                this.GameController.ExhaustCoroutine(play);
                if (play2 != null)
                    this.GameController.ExhaustCoroutine(play2);
                this.GameController.ExhaustCoroutine(shuffle);
            }
        }
    }
 }
