/*
 * Any damage that would bring its target to 0 or fewer HP is cancelled before it is dealt, and the
 * card then destroys itself. For example, a target at 3 HP facing 3 damage has the hit cancelled,
 * while 2 damage goes through.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class UnshackledDestinyCardController : CardController
    {
        public UnshackledDestinyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // An amount of at least the target's current HitPoints marks the damage as lethal;
            // damage that cannot be dealt is excluded.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.Amount >= dd.Target.HitPoints && dd.CanDealDamage;
            this.AddTrigger<DealDamageAction>(criteria, PreventFinalDamageResponse, new TriggerType[] { TriggerType.WouldBeDealtDamage, TriggerType.DestroyCard }, TriggerTiming.Before);
        }

        private IEnumerator PreventFinalDamageResponse(DealDamageAction dd)
        {
            yield return base.GameController.StartCoroutine(base.CancelAction(dd, true, true));

            yield return base.GameController.StartCoroutine(base.DestroyCard(Card));
        }
    }
}
