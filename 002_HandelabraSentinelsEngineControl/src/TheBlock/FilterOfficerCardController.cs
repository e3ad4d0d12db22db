/*
 * At the end of its own turn, this card deals H - 1 projectile damage to each of the 2 lowest-HP
 * targets that are not agents. The constructor's special string previews those same 2 targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    public class FilterOfficerCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public FilterOfficerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowLowestHP(2, null, new LinqCardCriteria((Card c) => !c.IsAgent, "non-agent", true, false, "target", "targets"), null);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageResponse), TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        { 
            // The damage source is this card itself. With H = 3, each of the two targets takes 2
            // damage; with H = 1, the amount is 0.
            var dealDamage = this.DealDamageToLowestHP(base.Card, 2, (Card c) => !c.IsAgent, this.H - 1, DamageType.Projectile, false, false, null, 1);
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
