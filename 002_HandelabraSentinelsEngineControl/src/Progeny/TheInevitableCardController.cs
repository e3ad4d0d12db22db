/*
 * When played, reveals cards from this turn taker's deck and puts an ongoing card among them into
 * play (the count passed is 1), discarding the rest. The villain character card then deals 1
 * energy damage to hero targets, after the reveal has finished.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class TheInevitableCardController : CardController
    {
        public TheInevitableCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = base.RevealCards_PutSomeIntoPlay_DiscardRemaining(this.TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), true, null, null, null, false, new int?(1));
            // The damage source is the villain character card, so its damage modifiers apply to
            // this hit.
            IEnumerator damageCoroutine = base.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 1, DamageType.Energy, false, false, null, null, null, false, null, null, false);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
