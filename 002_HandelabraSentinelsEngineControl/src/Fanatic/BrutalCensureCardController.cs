/*
 * One-shot card: the character card deals 2 radiant damage to one chosen target, and then the hero
 * draws a card. The draw starts only after the damage coroutine has fully run.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class BrutalCensureCardController : CardController
    {
        public BrutalCensureCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Fanatic deals 1 target 2 radiant damage.
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Radiant);
            // Under Unity the inner coroutine is started and awaited. Otherwise it is run to
            // completion at once, and a single null is yielded so the outer iterator still
            // produces a step.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            // Draw a card.
            IEnumerator drawE = DrawCard(HeroTurnTakerController.HeroTurnTaker, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }

            yield break;
        }

    }
}
