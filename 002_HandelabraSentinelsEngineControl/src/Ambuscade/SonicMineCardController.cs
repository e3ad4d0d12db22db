using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    /// <summary>
    /// Does nothing on play; all of its effect waits for its destruction.
    /// </summary>
    public class SonicMineCardController : CardController
    {
        public SonicMineCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //Play(), when it comes out, it does nothing.
            yield return null;
        }

        public override void AddTriggers()
        {
            //When this card is destroyed, it deals each hero target 2 sonic damage. Targets dealt damage cannot deal damage until the start of the next turn.
            AddWhenDestroyedTrigger(new Func<DestroyCardAction, IEnumerator>(this.DestroyedResponse), new TriggerType[] { TriggerType.DealDamage });
        }

        /// <summary>
        /// Deals 2 sonic to each hero target, and each target hit is barred from dealing damage
        /// until the start of the next turn.
        /// </summary>
        private IEnumerator DestroyedResponse(DestroyCardAction destroy)
        {
            // The per-target callback runs only for targets actually dealt damage, so a target
            // whose damage is fully prevented is not barred.
            IEnumerator dealDamageE = base.DealDamage(this.Card, (Card card) => card.IsHero, 2, DamageType.Sonic, false, false, null, null, new Func<DealDamageAction, IEnumerator>(this.TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), false, null, null, false);
            if (base.UseUnityCoroutines)
            {
                //Coroutines are run inside yield return statements. The coroutine completes before the yield return statement returns.
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
