/*
 * At the start of its own turn, this card deals two separate instances of 2 damage, first fire and
 * then toxic, to each target that is not an inmate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    public class CharCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public CharCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageResponse), TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Each action is built with a null target and its own DamageSource pointing at this
            // card. DealMultipleInstancesOfDamage applies them to the targets matched by its
            // criteria.
            var ListDealDamage = new List<DealDamageAction>
            {
                new DealDamageAction(this.GetCardSource(null), new DamageSource(this.GameController, base.Card), null, 2, DamageType.Fire),
                new DealDamageAction(this.GetCardSource(null), new DamageSource(this.GameController, base.Card), null, 2, DamageType.Toxic)
            };
            // The order of the list sets the order of the hits, so fire comes before toxic.
            var dealDamage = this.DealMultipleInstancesOfDamage(ListDealDamage, (Card c) => !c.IsInmate, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
                yield return null;
            }
            yield break;
        }
    }
}
