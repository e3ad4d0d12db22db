/*
 * At the end of its owner's turn, this card deals 1 infernal damage to the target with the highest
 * HP. After that damage, it raises the damage that the struck card deals by 1 until the start of
 * the owner's next turn. The constructor shows that highest-HP target in advance.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    public class TendrilsOfMadnessCardController : CardController
    {
        public TendrilsOfMadnessCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //* Show the target with the highest HP
            this.SpecialStringMaker.ShowHighestHP(1, null, null, null);
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageResponse), new TriggerType[]
            {
                TriggerType.DealDamage,
            }, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // IncreaseDamageEffect is passed as the after-damage callback and receives the
            // resulting DealDamageAction. That is how the effect knows which card was hit.
            IEnumerator coroutine = this.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsTarget, 1, DamageType.Infernal, false, false, null, 1, new Func<DealDamageAction, IEnumerator>(this.IncreaseDamageEffect));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// The status effect uses SourceCriteria and not target criteria, so it increases damage
        /// dealt by the struck card, not damage dealt to it. It lasts until the start of this
        /// card's owner's next turn.
        /// </summary>
        private IEnumerator IncreaseDamageEffect(DealDamageAction dd)
        {
            IncreaseDamageStatusEffect increaseDamageEffect = new IncreaseDamageStatusEffect(1);
            increaseDamageEffect.SourceCriteria.IsSpecificCard = dd.Target;
            increaseDamageEffect.UntilStartOfNextTurn(this.TurnTaker);

            var coroutine = AddStatusEffect(increaseDamageEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
