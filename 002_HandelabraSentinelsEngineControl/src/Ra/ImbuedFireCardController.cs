/*
 * While in play, this card changes how damage resolves: fire damage gets 1 extra, and damage whose
 * source is a hero is changed to fire. Its power's only effect is destroying this card itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class ImbuedFireCardController : CardController
    {
        public ImbuedFireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers() 
        {
            // Fire damage deals 1 extra damage.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dealDamage) => dealDamage.DamageType == DamageType.Fire;
            // The criteria test damage type alone, so fire damage from any source, hero or not, is
            // increased.
            base.AddIncreaseDamageTrigger(criteria, 1);

            // Damage dealt by heroes is fire damage.
            Func<DealDamageAction, bool> changeDamageTypeCriteria = (DealDamageAction dealDamage) => dealDamage.DamageSource.IsHero;
            base.AddChangeDamageTypeTrigger(changeDamageTypeCriteria, DamageType.Fire);
        }

        public override IEnumerator UsePower(int index = 0)
        {
			IEnumerator destroyE = base.DestroyCard(base.Card);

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
