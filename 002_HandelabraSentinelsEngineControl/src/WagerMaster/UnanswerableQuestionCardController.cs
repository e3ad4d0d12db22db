/*
 * Each active hero may destroy one of their ongoing or equipment cards. If fewer than H cards are
 * destroyed in total, this card flips itself. The destroyed cards are counted from the actions
 * stored during the first step.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class UnanswerableQuestionCardController : CardController
    {
        public UnanswerableQuestionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Only heroes that are neither incapacitated nor out of the game take part, and the
            // count of 1 caps each hero at one destroyed card.
            IEnumerator coroutine = base.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, "heroes with ongoing or equipment cards in play"), new LinqCardCriteria((Card c) => c.IsOngoing || base.IsEquipment(c), "ongoing or equipment", true, false, null, null), new int?(1), null, null, storedResults);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // H is the threshold. With H = 4 and three cards destroyed, 3 < 4 and the card flips;
            // with four destroyed it stays as it is.
            if (this.GetNumberOfCardsDestroyed(storedResults) < this.H)
            {
                coroutine = this.FlipCard(base.Card, false, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
