/*
 * Card effect that trades discards for searches. The hero discards from hand, and the number of
 * cards actually discarded sets how many mechanical golem or equipment cards are then searched
 * for. The discard results are collected in a list that the later steps read. A discard count of
 * zero skips the search and only shows a message.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class FlashForgeCardController : CardController
    {
        public FlashForgeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The shown count covers deck cards that are mechanical golems, equipment, or both,
            // which are the cards the later search can find.
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsMechanicalGolem || this.IsEquipment(c), "mechanical golem and/or equipment", true, false, null, null), null);
        }

        public override IEnumerator Play()
        {
            // This list is filled by the discard coroutine. It must be run to completion before
            // GetNumberOfCardsDiscarded reads it.
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            IEnumerator coroutine = this.SelectAndDiscardCards(base.HeroTurnTakerController, null, false, new int?(0), storedResults, false, null, null, null, SelectionType.DiscardCard, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The count comes from the recorded actions rather than from the selection, so only
            // discards that really happened are counted.
            int numberOfCardsDiscarded = this.GetNumberOfCardsDiscarded(storedResults);
            // With nothing discarded the player gets a high-priority message instead of a search
            // for zero cards.
            if (numberOfCardsDiscarded == 0)
            {
                coroutine = this.SendMessage("No cards were discarded, so no cards will be searched for.", Priority.High, null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // numberOfCardsDiscarded is the search count. For example, discarding 3 cards lets
                // the hero search for 3 matching cards.
                coroutine = this.SearchForCards(base.HeroTurnTakerController, true, false, null, numberOfCardsDiscarded, new LinqCardCriteria((Card c) => c.IsMechanicalGolem || this.IsEquipment(c), "mechanical golem or equipment", true, false, null, null), false, true, false, false, null, false, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
