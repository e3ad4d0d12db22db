/*
 * Routes ability activation by key to two overridable coroutines, so song subclasses only need to
 * implement perform and accompany.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class SongCardController : CardController
    {
        public SongCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivateAbility(string abilityKey)
        {
            IEnumerator coroutine = null;
            // Keys must match the "perform" and "accompany" strings used by the instruments and
            // the character card. Any other key leaves coroutine null, and nothing runs.
            if (abilityKey == "perform")
            {
                coroutine = this.ActivatePerform();
            }
            else if (abilityKey == "accompany")
            {
                coroutine = this.ActivateAccompany();
            }
            if (coroutine != null)
            {
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// The default yields one null and ends without any game action, so an ability that is not
        /// overridden does nothing.
        /// </summary>
        public virtual IEnumerator ActivatePerform()
        {
            yield return null;
            yield break;
        }

        public virtual IEnumerator ActivateAccompany()
        {
            yield return null;
            yield break;
        }
    }
}
