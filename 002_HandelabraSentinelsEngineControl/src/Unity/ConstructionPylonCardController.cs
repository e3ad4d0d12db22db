/*
 * Power that lets the hero play mechanical golem cards from hand, with 2 passed as the count, and
 * then destroys this card. The pylon is used up by a single use of its power.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class ConstructionPylonCardController : CardController
    {
        public ConstructionPylonCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The LinqCardCriteria limits the choices to cards whose IsMechanicalGolem is true, so
            // other cards in hand cannot be picked.
            IEnumerator coroutine = this.SelectAndPlayCardsFromHand(base.HeroTurnTakerController, 2, false, new int?(0), new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), true, null);
            // Destruction is unconditional: the card is destroyed after the plays whether or not
            // any golem was actually played.
            IEnumerator destroyCoroutine = this.DestroyCard(this.Card, false, null, null, null, null, null, null);
            // Playing is awaited before destroying in both modes, so the pylon is still in play
            // while the golems are chosen.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
                yield break;
            }
            yield break;
        }
    }
}
