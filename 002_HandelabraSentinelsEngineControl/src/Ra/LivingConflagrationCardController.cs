/*
 * Gives Living Conflagration two fire effects from Ra's character card. Playing it deals 2 fire
 * damage to one chosen target. Its power deals 1 fire damage to a chosen target and then draws one
 * card for Ra's hero turn taker. Each step is run as a coroutine: under Unity it is yielded to the
 * engine, and otherwise ExhaustCoroutine finishes it before the next step starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class LivingConflagrationCardController : CardController
    {
        public LivingConflagrationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // No list is passed to store the damage results, so nothing after this call depends on
            // which target was chosen.
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Fire, false, false, null, null, null, false, false, null, null, false, null, null);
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

        public override IEnumerator UsePower(int index = 0)
        {
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 1, DamageType.Fire, false, false, null, null, null, false, false, null, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            // The draw runs only after the damage step has finished, so the card is drawn after
            // the damage is resolved.
            IEnumerator drawE = base.DrawCard(base.HeroTurnTaker, true, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawE);
                // Ending here keeps the Unity branch from falling through to the ExhaustCoroutine
                // call below, which would otherwise run the draw a second time.
                yield break;
            }
            base.GameController.ExhaustCoroutine(drawE);
            yield return null;
            yield break;
        }
    }
}
