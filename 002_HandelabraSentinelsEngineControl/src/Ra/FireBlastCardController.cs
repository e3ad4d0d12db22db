/*
 * When played, lets the player choose one target for the character card to hit with 5 fire damage.
 * Depending on UseUnityCoroutines, the action runs through Unity's coroutine runner or is
 * exhausted inline.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class FireBlastCardController : CardController
    {
        public FireBlastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator damageE = this.SelectTargetAndDealDamage(CharacterCard, 5, DamageType.Fire);

            if (UseUnityCoroutines)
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
