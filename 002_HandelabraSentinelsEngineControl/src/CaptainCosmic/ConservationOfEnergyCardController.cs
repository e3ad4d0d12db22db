/*
 * One-shot card. When played, it lets the player destroy construct cards, then offers a choice
 * between drawing X cards and playing X cards from hand, where X is the number destroyed plus one.
 * Each option carries its own availability check and a message for when only the other option is
 * possible. If neither is possible, a final message is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CaptainCosmic
{
    public class ConservationOfEnergyCardController : CardController
    {
        public ConservationOfEnergyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsConstruct, "construct"));
        }

        public override IEnumerator Play()
        {
            // SelectAndDestroyCards fills this list with its destroy actions, so the count can be
            // taken after the selection has finished.
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            IEnumerator coroutine = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsConstruct, "construct"), null, false, 0, null, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // For example, destroying two constructs gives X = 3, and destroying none still gives
            // X = 1. X is therefore never below 1.
            int X = this.GetNumberOfCardsDestroyed(storedResults) + 1;

            // The word used in both option labels follows X, so a count of 1 and a larger count
            // read differently.
            string pluralOrSingle = X.ToString_CardOrCards();
            List<Function> options = new List<Function>
            {
                new Function(DecisionMaker, "Draw " + X + " " + pluralOrSingle, SelectionType.DrawCard, () => DrawCards(this.HeroTurnTakerController, X),CanDrawCards(this.HeroTurnTakerController), HeroTurnTaker.Name + " cannot play cards, but may draw cards."),
                new Function(DecisionMaker, "Play " + X + " " + pluralOrSingle, SelectionType.PlayCard, () => this.SelectAndPlayCardsFromHand(DecisionMaker, X, false, 0), CanPlayCardsFromHand(this.HeroTurnTakerController), TurnTaker.Name + " cannot draw cards, but may play cards.")
            };

            // This message is the fallback when neither option is allowed.
            coroutine = base.SelectAndPerformFunction(DecisionMaker, options, false, null,null, TurnTaker.Name + " cannot draw cards nor play cards.");
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
