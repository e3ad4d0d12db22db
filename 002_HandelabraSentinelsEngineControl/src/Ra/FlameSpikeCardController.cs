/*
 * When played, the character card deals 1 fire damage to a chosen target. Only after that does the
 * turn taker gain one extra use-power action for the current turn. Each step is awaited, through
 * Unity or inline, before the next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class FlameSpikeCardController : CardController
    {
        public FlameSpikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator damageE = this.SelectTargetAndDealDamage(CharacterCard, 1, DamageType.Fire);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

            // Nothing checks the damage result in between, so the extra power is granted whatever
            // the damage step did.
            IEnumerator extraPowerE = AdditionalPhaseActionThisTurn(TurnTaker, Phase.UsePower, 1, true);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(extraPowerE);
            }
            else
            {
                GameController.ExhaustCoroutine(extraPowerE);
                yield return null;
            }
        }
    }
}
