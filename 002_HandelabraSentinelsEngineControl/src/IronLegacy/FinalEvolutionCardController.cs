/*
 * Behavior for a villain card. When played, the villain character card deals 1 toxic damage to
 * each non-villain target. While the card is in play, that character card gains 2 HP after every
 * power use. Both coroutines either run under Unity's scheduler or are exhausted on the spot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class FinalEvolutionCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public FinalEvolutionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var coroutine = this.DealDamage(this.CharacterCard, (Card c) => !c.IsVillain, 1, DamageType.Toxic);
            // Under Unity coroutines, the controller starts the damage and this method yields
            // until it resolves. Otherwise, ExhaustCoroutine drains it here and a single null is
            // yielded.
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

        public override void AddTriggers()
        {
            // The criteria accept every UsePowerAction, whoever uses it, so the heal follows each
            // power used.
            Func<UsePowerAction, bool> powerCriteria = (UsePowerAction a) => true;
            base.AddTrigger<UsePowerAction>(powerCriteria, new Func<UsePowerAction, IEnumerator>(this.GainHPResponse), TriggerType.GainHP, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
        }

        private IEnumerator GainHPResponse(UsePowerAction usePower)
        {
            var coroutine = this.GainHP(this.CharacterCard, 2);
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
