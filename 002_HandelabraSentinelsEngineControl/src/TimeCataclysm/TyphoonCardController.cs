/*
 * At the end of its owner's turn, each player moves one card from hand to the bottom of their
 * deck. At the start of its owner's turn, this card destroys itself once no other anomaly is left
 * in play.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    public class TyphoonCardController : CardController
    {
        public TyphoonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.MoveCardResponse), new TriggerType[]
            {
                TriggerType.MoveCard,
            }, null);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyThisCardResponse), TriggerType.DestroyCard, null);
        }

        private IEnumerator MoveCardResponse(PhaseChangeAction phaseChange)
        {
            // The cards come from each hero's Hand and go to that hero's own Deck. The two 1
            // arguments set how many cards each player moves, and the SelectionType shows that
            // they go to the bottom.
            IEnumerator coroutine = this.EachPlayerMovesCards(new int?(1), 1, Handelabra.Sentinels.Engine.Controller.SelectionType.MoveCardOnBottomOfDeck, new LinqCardCriteria((Card c) => c.IsInHand, "in hand", true, false, null, null), (HeroTurnTaker htt) => htt.Hand, (HeroTurnTaker htt) => new List<MoveCardDestination>
            {
                new MoveCardDestination(htt.Deck, true, false, false)
            }, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        private IEnumerator DestroyThisCardResponse(PhaseChangeAction phaseChange)
        {
            // The card excludes itself with c != this.Card, so its own anomaly status never keeps
            // it in play. For example, if one other anomaly with game text is in play, the count
            // is 1 and the card stays. Once no other anomaly is left, the count is 0 and it
            // destroys itself.
            if (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsAnomaly && c != this.Card, false).Count() == 0)
            {
                IEnumerator coroutine = this.DestroyCard(this.Card, false, null, null, null, null, null, null);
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
