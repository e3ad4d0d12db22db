/*
 * Implements a one-shot card that searches its owner's deck for one plating or component card and
 * then draws a card. The constructor shows how many such cards are still in the deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class TechnologicalAdvancementCardController : CardController
    {
        public TechnologicalAdvancementCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The criteria match the search in Play, so the number shown is how many cards that
            // search can find.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsPlating || c.IsComponent, "plating or component"));
        }

        public override IEnumerator Play()
        {
            // Both iterators are built up front but started in the order below, so the search
            // completes before the draw.
            IEnumerator searchCoroutine = this.SearchForCards(this.DecisionMaker, true, false, 1, 1, new LinqCardCriteria((Card c) => c.IsPlating || c.IsComponent, "plating or component"));
            IEnumerator drawCoroutine = this.DrawCard(this.HeroTurnTaker);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(searchCoroutine);
                yield return base.GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                // Without Unity coroutines, both steps run to completion here and a single null
                // yield ends the play.
                base.GameController.ExhaustCoroutine(searchCoroutine);
                base.GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
        }
    }
}
