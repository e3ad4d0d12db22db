/*
 * Strips target status from a batch of cards as one game action. The card list is copied at
 * construction, and callers can drop cards from it through the removal methods. The coroutine
 * walks a snapshot but rechecks the live list, so a card dropped mid-run is skipped. Cards still
 * in play go through the controller's leaves-play step before losing target status.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class BulkRemoveTargetsAction : GameAction
    {
        /// <summary>
        /// Owned copy of the input, so removals never touch the caller's sequence.
        /// </summary>
        private List<Card> _cardsToRemoveTargets;
        public BulkRemoveTargetsAction(GameController gameController, IEnumerable<Card> cards)
            : base(gameController)
        {
            _cardsToRemoveTargets = cards.ToList();
        }

        public BulkRemoveTargetsAction(CardSource cardSource, IEnumerable<Card> cards)
            : this(cardSource.GameController, cards)
        {
            CardSource = cardSource;
        }

        public IEnumerable<Card> CardsToRemoveTargets
        {
            get
            {
                return _cardsToRemoveTargets;
            }
        }

        public override string ToString()
        {
            return string.Format("[BulkRemoveTargetsAction: Source={0}, CardsToRemoveTargets={1}]", SourceString, CardsToRemoveTargets.Select(c => c.Title).ToCommaList());
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // For each card still in play, let it leave play as a target, then remove its target status
            foreach (var card in CardsToRemoveTargets.ToList())
            {
                // The loop walks a snapshot, so a card removed during an earlier card's
                // leaves-play step must be skipped here.
                if (!_cardsToRemoveTargets.Contains(card))
                {
                    continue;
                }
                if (card.IsInPlay)
                {
                    IEnumerator leavesPlayE = GameController.TargetLeavesPlay(card, this.CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(leavesPlayE);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(leavesPlayE);
                        yield return null;
                    }
                }
                // Runs for cards out of play too; only in-play cards get the leaves-play step
                // first.
                card.RemoveTarget();
            }

            yield return null;
        }

        public void RemoveCardFromBulkProcess(Card card)
        {
            if (_cardsToRemoveTargets.Contains(card))
            {
                _cardsToRemoveTargets.Remove(card);
            }
        }

        /// <summary>
        /// Returns the matching cards it removed; e.g. list [A,B,C] with criteria matching B
        /// returns [B] and leaves [A,C].
        /// </summary>
        public IEnumerable<Card> RemoveCardsFromBulkProcess(System.Func<Card, bool> criteria)
        {
            List<Card> cardsToRemove = _cardsToRemoveTargets.Where(criteria).ToList();
            cardsToRemove.ForEach(c => RemoveCardFromBulkProcess(c));
            return cardsToRemove;
        }
    }
}
