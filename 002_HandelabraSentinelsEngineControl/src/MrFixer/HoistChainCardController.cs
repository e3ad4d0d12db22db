/*
 * Attaches an after-damage effect to each hit from the character card: if the hit did deal damage,
 * the target deals 1 less damage until the start of this player's next turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.MrFixer
{
    public class HoistChainCardController : ToolCardController
    {
        public HoistChainCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Registered with Before timing, so the effect is attached to the action before the
            // damage resolves, and it runs once the damage is done.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), AddReduceDamageResponse, TriggerType.AddStatusEffectToDamage, TriggerTiming.Before);
        }

        private IEnumerator AddReduceDamageResponse(DealDamageAction dd)
        {
            // When running under Unity, the coroutine is handed back for the engine to run.
            // Otherwise it is run here and an empty coroutine is returned. Hits that dealt no
            // damage get no reduction.
            Func<DealDamageAction, IEnumerator> ddFunc = delegate (DealDamageAction dd2)
            {
                if (dd2.DidDealDamage)
                {
                    IEnumerator coroutine = this.ReduceDamageDealtByThatTargetBy1UntilTheStartOfYourNextTurnResponse(dd2);
                    if (UseUnityCoroutines)
                    {
                        return coroutine;
                    }
                    GameController.ExhaustCoroutine(coroutine);
                }
                return DoNothing();
            };

            dd.AddStatusEffectResponse(ddFunc);
            // Attaching the response is the whole job; this yield only makes the method an
            // iterator.
            yield return null;
        }
    }
}
