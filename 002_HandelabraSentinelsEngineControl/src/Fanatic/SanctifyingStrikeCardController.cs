/*
 * One-shot card with three steps in order. The character card deals 1 melee damage to a chosen
 * target, the hero draws a card, and then the character card regains 1 HP. Each step's coroutine
 * finishes before the next one begins.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class SanctifyingStrikeCardController : CardController
    {
        public SanctifyingStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The damage comes first, so anything it triggers settles before the draw starts.
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 1, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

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
            // The heal goes only to the character card, and it comes last, after the draw.
            IEnumerator gainHP = base.GainHP(CharacterCard, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHP);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHP);
                yield return null;
            }
            yield break;
        }

    }
}
