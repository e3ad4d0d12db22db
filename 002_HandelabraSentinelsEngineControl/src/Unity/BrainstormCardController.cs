/*
 * Card effect that, when played, has the hero draw cards and then has the hero's character card
 * deal lightning damage to chosen targets, always in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class BrainstormCardController : CardController
    {
        public BrainstormCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = this.DrawCards(base.HeroTurnTakerController, 2, false, false, null, true, null);
            // The source is CharacterCard rather than this card, so the damage is dealt by the
            // hero.
            IEnumerator damageCoroutine = this.SelectTargetsAndDealDamage(this.CharacterCard, 1, DamageType.Lightning, 3, false, new int?(0), false, false, false, null, null, null, null, null, false, default(int?), null, null);
            // Both branches keep the same order. Under Unity each step is started and awaited, so
            // damage waits until drawing finishes. Otherwise each step is exhausted synchronously
            // and one null is yielded.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(damageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(damageCoroutine);
                yield return null;
                yield break;
            }
            yield break;
        }
    }
}
