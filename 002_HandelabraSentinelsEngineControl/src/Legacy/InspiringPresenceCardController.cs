/*
 * Implements Inspiring Presence, which combines a trigger that raises damage from hero sources by
 * 1 with a play effect that gives hero targets 1 HP.
 */
using System;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    // Inspiring Presence
    public class InspiringPresenceCardController : CardController
    {
        public InspiringPresenceCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        
        public override void AddTriggers()
        {
            // [Rider 1]
            // "[Damage dealt by hero sources]"
            Func<DealDamageAction, bool> dealDamageCriteria = (DealDamageAction dealDamage) => dealDamage.DamageSource.IsHero;

            // "is increased by 1."            
            this.AddIncreaseDamageTrigger(dealDamageCriteria, 1);
        }

        public override IEnumerator Play()
        {
            // [Rider 2]
            // "Legacy and each other Hero target regains 1 HP."
            IEnumerator coroutine;

            // Targets are chosen by IsHero alone, and DecisionMaker is passed for any choice the
            // heal requires.
            coroutine = GainHP(base.DecisionMaker, (Card card) => card.IsHero, 1);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
