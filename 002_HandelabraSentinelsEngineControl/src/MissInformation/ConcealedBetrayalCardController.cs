using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    /// <summary>
    /// Destroys a hero ongoing or equipment card every villain turn until the players discard
    /// enough cards together.
    /// </summary>
    public class ConcealedBetrayalCardController : CardController
    {
        public ConcealedBetrayalCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing or equipment"));
        }

        public override void AddTriggers()
        {
            //At the end of the villain turn, destroy a hero ongoing or equipment card.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c)), "hero ongoing or equipment"), false), TriggerType.DestroyCard);
            //At the start of the villain turn, each player may discard a card. If {H} cards are discarded this way, destroy this card.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, DiscardToDestroy, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator DiscardToDestroy(PhaseChangeAction p)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // A minimum of 0 lets each player decline to discard.
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // The discards are totalled across all players. Each player discards at most one card,
            // so {H} players must discard to destroy this card.
            if (GetNumberOfCardsDiscarded(storedResults) >= this.H)
            {
                coroutine = base.DestroyCard(Card);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
