/*
 * Gives a card a power that draws two cards and then makes the hero discard one.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class ResearchGrantCardController: CardController
    {
        public ResearchGrantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator UsePower(int index = 0)
        {
            //draw 2 cards and "discard a card"
            IEnumerator drawCardsE = DrawCards(HeroTurnTakerController, 2);
            // Both enumerators are created up front, but each runs only when it is started or
            // exhausted. So the draw always finishes before the discard, and the 2 new cards are
            // among the choices for the single discard.
            IEnumerator discardCardE = SelectAndDiscardCards(base.TurnTakerController.ToHero(), new int?(1), false, null, null, false, null, null, null, SelectionType.DiscardCard, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCardsE);
                yield return GameController.StartCoroutine(discardCardE);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCardsE);
                GameController.ExhaustCoroutine(discardCardE);
                yield return null;
            }
            yield break;
        }
    }
}
