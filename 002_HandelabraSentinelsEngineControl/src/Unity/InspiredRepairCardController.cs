/*
 * Card effect that runs three steps in order: draw a card, play a card from hand, then heal each
 * mechanical golem of this hero by 3 HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class InspiredRepairCardController : CardController
    {
        public InspiredRepairCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = this.DrawCard(base.HeroTurnTakerController.HeroTurnTaker, true, null, true);
            IEnumerator playCoroutine = this.SelectAndPlayCardFromHand(base.HeroTurnTakerController, true, null, null, false, false, true);
            // The healing step runs after the play, so a golem played from hand in the previous
            // step can also be healed.
            IEnumerator gainHPCoroutine = this.GainHP(base.HeroTurnTakerController, (Card c) => c.IsMechanicalGolem, 3, null, false, null, null);
            // Both branches run draw, play and heal in the same sequence. The non-Unity path
            // exhausts each one synchronously before yielding once.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(playCoroutine);
                yield return base.GameController.StartCoroutine(gainHPCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(playCoroutine);
                base.GameController.ExhaustCoroutine(gainHPCoroutine);
                yield return null;
                yield break;
            }
            yield break;
        }
    }
}
