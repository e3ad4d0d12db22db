/*
 * Card effect that searches for mechanical golem cards with 0 and 5 as its number arguments and
 * then draws one card. The search always completes before the draw.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class RobotReclamationCardController : CardController
    {
        public RobotReclamationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows how many mechanical golems are in this hero's trash, as a guide to what the
            // search can bring back.
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), null);
        }

        public override IEnumerator Play()
        {
            // Only cards whose IsMechanicalGolem is true can be chosen.
            IEnumerator coroutine = this.SearchForCards(base.HeroTurnTakerController, false, true, new int?(0), 5, new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), false, false, true, false, null, false, null);
            // The draw is built up front but run only after the search. Both the Unity and the
            // synchronous paths keep that order.
            IEnumerator drawCoroutine = this.DrawCard(base.HeroTurnTakerController.HeroTurnTaker, false, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
                yield break;
            }
            yield break;
        }
    }
}
