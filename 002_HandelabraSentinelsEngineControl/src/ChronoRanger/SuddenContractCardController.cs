/*
 * A one-shot that searches this hero's cards for one bounty card. It shows how many bounty cards
 * remain in the deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class SuddenContractCardController : ChronoRangerOneShotCardController
    {
        public SuddenContractCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts the deck only; bounty cards in the trash or in play are not included.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsBounty, "bounty", true));
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            // Uses HeroTurnTakerController as the decision maker where RangersMark passes
            // DecisionMaker, and its flags are true then false.
            IEnumerator coroutine = SearchForCards(this.HeroTurnTakerController, true, false, 1, 1, new LinqCardCriteria(c => c.IsBounty, "bounty", true));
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
    }
}
