/*
 * A gun whose constructor caps it at one ammo card. Its power has this hero's character card
 * select targets and deal them projectile damage through SelectTargetsAndDealDamage.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Expatriette
{
    public class AssaultRifleCardController : GunCardController
    {
        /// <summary>
        /// The 1 passed to GunCardController becomes MaximumNumberOfAmmoCards, so a second ammo
        /// card is refused.
        /// </summary>
        public AssaultRifleCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, 1)
        {
        }

        /// <summary>
        /// The index is ignored, so any power index gives the same effect.
        /// </summary>
        public override System.Collections.IEnumerator UsePower(int index = 0)
        {
            var coroutine = base.SelectTargetsAndDealDamage(this.CharacterCard, 2, DamageType.Projectile, 3, false, 0);

            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            yield break;
        }
    }
}
