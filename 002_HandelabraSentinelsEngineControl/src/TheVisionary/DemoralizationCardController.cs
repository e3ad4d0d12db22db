/*
 * Holds a start-of-turn trigger that makes this hero's character card deal psychic damage to
 * villain cards. AddTriggers registers the trigger for this card's own turn taker, and
 * DealDamageResponse carries out the damage when it fires.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class DemoralizationCardController : CardController
    {
        public DemoralizationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Fires only when the turn starting belongs to this card's turn taker, not on other
            // players' turns.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageResponse), TriggerType.DealDamage);
        }
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChage)
        {
            // Each card that IsVillain accepts takes 1 psychic damage from the character card.
            IEnumerator coroutine = base.DealDamage(this.CharacterCard, (Card card) => this.IsVillain(card), 1, DamageType.Psychic);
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
