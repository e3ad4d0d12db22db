/*
 * While this card is in play, one increase-damage trigger raises by 1 all damage whose source is a
 * villain card. Play does nothing, so the whole effect comes from that trigger.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
    public class VillainousWeaponryCardController : CardController
    {
        public VillainousWeaponryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            Func<DealDamageAction, bool> damageCriteria = (DealDamageAction dealDamage) => dealDamage.DamageSource.IsVillain;
            AddIncreaseDamageTrigger(damageCriteria, 1);
        }

        public override IEnumerator Play()
        {
            yield break;
        }
        
    }
}
