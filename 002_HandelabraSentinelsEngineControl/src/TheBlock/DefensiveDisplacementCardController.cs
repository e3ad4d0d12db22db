/*
 * While this card is in play, it reduces damage by 2 through a reduction trigger whose card
 * predicate accepts every card. At the start of its own turn, it destroys itself once no inmate
 * remains in play with game text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    public class DefensiveDisplacementCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public DefensiveDisplacementCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The predicate returns true for every card, so no card is excluded from the 2-point
            // reduction.
            this.AddReduceDamageTrigger((Card dd) => true, 2);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyThisCardResponse), TriggerType.DestroyCard);
        }

        private IEnumerator DestroyThisCardResponse(PhaseChangeAction phaseChange)
        {
            // Counts inmates that are in play and have game text. A single such inmate keeps this
            // card in play, while zero destroys it.
            if (this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsInmate, false).Count() == 0)
            {
                var destroyThisCard = this.DestroyCard(this.Card);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyThisCard);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyThisCard);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
