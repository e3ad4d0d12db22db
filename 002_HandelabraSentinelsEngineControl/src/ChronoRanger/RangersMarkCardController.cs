/*
 * A one-shot that searches for one bounty card using this card's decision maker. It shows how many
 * bounty cards are in this hero's trash.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class RangersMarkCardController : ChronoRangerOneShotCardController
    {
        public RangersMarkCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the trash count, whereas SuddenContract shows the deck count for a similar
            // search.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsBounty, "bounty", true));
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            // The flags here are false then true, the reverse of SuddenContract. They are
            // positional, so check the engine signature before editing them.
            IEnumerator coroutine = SearchForCards(this.DecisionMaker, false, true, 1, 1, new LinqCardCriteria(c => c.IsBounty, "bounty", true));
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
