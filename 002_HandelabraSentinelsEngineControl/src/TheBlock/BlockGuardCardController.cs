/*
 * At the end of its own turn, this card deals H - 2 lightning damage to the lowest-HP target that
 * is not an agent. It passes the base response
 * TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse along with the damage. The
 * special string in the constructor previews that lowest-HP non-agent target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    public class BlockGuardCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public BlockGuardCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => !c.IsAgent, "non-agent", true, false, "target", "targets"), null);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DealDamageResponse), TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The damage source is this card, not the villain character card. With H = 5 the
            // damage is 3, and with H = 2 it is 0.
            var dealDamage = this.DealDamageToLowestHP(base.Card, 1, (Card c) => !c.IsAgent, this.H - 2, DamageType.Lightning, false, false, null, 1, null,TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse);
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
