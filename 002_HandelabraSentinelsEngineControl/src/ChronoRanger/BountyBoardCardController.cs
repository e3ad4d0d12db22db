/*
 * Returns every bounty card in this hero's trash to their hand as a one-shot. The card also shows
 * how many bounty cards are in that trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class BountyBoardCardController : ChronoRangerOneShotCardController
    {
        public BountyBoardCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts only cards in this turn taker's trash that match IsBounty, which is the same
            // test the play uses.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsBounty, "bounty", true));
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            // Finds all matching trash cards at once and moves them together into the hero's hand.
            IEnumerator coroutine = MoveCards(FindCardsWhere((Card c) => c.Location == this.TurnTaker.Trash && c.IsBounty), base.HeroTurnTaker.Hand);
            // Under Unity the coroutine is started on the game controller and awaited. Otherwise
            // ExhaustCoroutine runs it to completion and a single null is yielded.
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
