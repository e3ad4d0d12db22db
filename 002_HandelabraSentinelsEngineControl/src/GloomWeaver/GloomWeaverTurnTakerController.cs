/*
 * Sets up the villain side at game start, and what it does depends on which character card
 * controller is in use. With the standard controller it plays the first H zombie cards found in
 * the deck. With the SkinWalker controller it plays the card found as PouchOfBones. In every case
 * the deck is shuffled afterwards, so the remaining order is random no matter which cards were
 * taken out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class GloomWeaverTurnTakerController : TurnTakerController
    {
        public GloomWeaverTurnTakerController(Model.TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            // The type of the character card controller picks which setup runs; any other type
            // skips straight to the shuffle.
            if (this.CharacterCardController is GloomWeaverCharacterCardController)
            {
                //put H zombies from the villain deck into play
                int numToStartWith = GameController.Game.H;

                // ToList fixes the chosen cards before any play changes the deck. Take plays fewer
                // than H if the deck holds fewer zombies; for example, H = 4 with 3 zombies plays
                // 3.
                List<Model.Card> cardsToPlay = TurnTaker.Deck.Cards.Where(card => card.IsZombie).Take(numToStartWith).ToList();
                foreach (Model.Card card in cardsToPlay)
                {
                    IEnumerator playE = GameController.PlayCard(this, card, true);

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(playE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(playE);

                        yield return null;
                    }
                }

            }
            else if (this.CharacterCardController is GloomWeaverSkinWalkerCharacterCardController)
            {
                //play the pouch of bones
                CardController cardController = GameController.FindCardController("PouchOfBones");
                // The play is attributed to the villain character card through the card source.
                IEnumerator playE = GameController.PlayCard(this, cardController.Card, true, cardSource: new CardSource(CharacterCardController));

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(playE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(playE);

                    yield return null;
                }
            }

            //shuffle the deck
            IEnumerator shuffleE = GameController.ShuffleCards(TurnTaker.Deck, new CardSource(CharacterCardController));
            // Shuffling after the plays keeps the removed cards from affecting the randomized
            // order.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(shuffleE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(shuffleE);

                yield return null;
            }
        }
    }
}
