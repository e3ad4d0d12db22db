/*
 * At the end of its owner's turn, this card deals toxic damage to the non-agent target ranked
 * second by HP. The constructor shows that same rank-2 target in advance.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TimeCataclysm
{
    public class FilterSpyCardController : CardController
    {
        public FilterSpyCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //* Show the non-agent target with the second highest HP
            this.SpecialStringMaker.ShowHighestHP(2, null, new LinqCardCriteria((Card c) => !c.IsAgent, "non-agent", true, false, "target", "targets"), null);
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
            // Rank 2 matches the display, so the highlighted card is the one hit. Agents are
            // excluded. The amount is H-1, so when H-1 is 3, that target takes 3 toxic damage. The
            // trailing 1 limits the damage to a single target.
            IEnumerator coroutine = this.DealDamageToHighestHP(this.Card, 2, (Card c) => !c.IsAgent, this.H - 1, DamageType.Toxic, false, false, null, 1, null);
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
