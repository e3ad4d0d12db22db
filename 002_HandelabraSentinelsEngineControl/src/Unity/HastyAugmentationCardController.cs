/*
 * Card effect that has a hero use a power. Damage from that power is raised by 2 through a
 * damage-increase trigger at low priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class HastyAugmentationCardController : CardController
    {
        public HastyAugmentationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The lambda receives the criteria that pick out the power's damage actions and builds
            // a +2 increase trigger from them. This keeps the boost tied to that one power use
            // rather than to all damage.
            IEnumerator coroutine = this.SelectHeroToUsePowerAndModifyIfDealsDamage(base.HeroTurnTakerController, (Func<DealDamageAction, bool> c) => this.AddIncreaseDamageTrigger(c, 2, null, new TriggerPriority?(TriggerPriority.Low)), new int?(2), false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
