/*
 * Lets the player pick one target, which the character card then hits with 3 fire damage.
 * Depending on UseUnityCoroutines, the damage action is either handed to Unity's coroutine runner
 * or exhausted inline and followed by a single yield.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class BlazingTornadoCardController : CardController
    {
        public BlazingTornadoCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }


        public override IEnumerator UsePower(int index = 0)
        {
            IEnumerator damageE = this.SelectTargetAndDealDamage(base.CharacterCard, 3, DamageType.Fire);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }

            yield break;
        }
    }
}
