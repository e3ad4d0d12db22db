/*
 * One-shot card: the character card deals 2 melee damage to one chosen target, and then this turn
 * taker gets one extra power use this turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class SmiteTheTransgressorCardController : CardController
    {
        public SmiteTheTransgressorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Fanatic deals 1 target 2 melee damage.
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            // Fanatic may use an additional power this turn.
            IEnumerator additionalE = AdditionalPhaseActionThisTurn(base.TurnTaker, Phase.UsePower, 1, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(additionalE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(additionalE);
                yield return null;
            }

            yield break;
        }

    }
}
