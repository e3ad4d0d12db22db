/*
 * Runs The Staff of Ra. While its trigger is active, all damage whose source is Ra's character
 * card is increased by 1, whatever the damage type. Playing it restores 3 HP to Ra's character
 * card. Its power deals 3 projectile damage to a chosen target and then destroys the staff itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class TheStaffOfRaCardController : CardController
    {
        public TheStaffOfRaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // There is no damage-type check, so fire and projectile damage are both raised.
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageSource.IsSameCard(base.CharacterCard), 1, null, null);
        }

        public override IEnumerator Play()
        {
            // Targets the owner's character card, not a chosen target.
            IEnumerator gainHPE = GainHP(CharacterCard, 3);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHPE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHPE);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The damage runs before the staff is destroyed, so its own +1 still applies to this
            // hit and it deals 4.
            IEnumerator dealDamageE = SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Projectile);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            // Destroys this card, so the power can be used only once before the staff leaves play.
            IEnumerator destroyE = base.DestroyCard(this.Card, false, null, null, null, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyE);
                yield return null;
            }
            yield break;
        }
    }
}
