/*
 * When played, this card finds the villain character target with the highest HP. It then reveals
 * cards from the deck of that card's owner, looking for one card matching IsTarget to put into
 * play, while non-matching cards go back. The reveal reads the list that the first coroutine
 * fills, so the two steps must stay in this order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class AChanceAtVengeanceCardController : CardController
    {
        public AChanceAtVengeanceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The helper text uses the same villain character filter that Play uses, so the card
            // it highlights matches the one Play picks.
            base.SpecialStringMaker.ShowHighestHP(1, null, new LinqCardCriteria((Card c) => c.IsVillainCharacterCard, "villain", true, false, "character", "characters"), null);
        }

        public override IEnumerator Play()
        {
            var storedResults = new List<Card>();
            // storedResults is empty until this coroutine has run. Reading it before the coroutine
            // is started or exhausted would find no card.
            IEnumerator coroutine = base.FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillain && c.IsCharacter, storedResults);
            // With Unity coroutines the search is yielded to the game controller. Otherwise it is
            // run to completion at once and a single null is yielded.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            } else {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If no villain character target exists, FirstOrDefault gives null and the reveal is
            // skipped entirely.
            var target = storedResults.FirstOrDefault<Card>();
            if (target != null)
            {        
                coroutine = this.RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(target.Owner.Deck, new LinqCardCriteria((Card c) => c.IsTarget, "target"), 1, null, true, true, false, false, RevealedCardDisplay.None, false, null, false, false);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                } else {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
