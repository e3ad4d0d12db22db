/*
 * Mechanical golem with no Play effect. At the end of its turn it deals melee damage to one
 * selected target, equal to one more than the number of mechanical golems in play with game text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class RaptorBotCardController : MechanicalGolemCardController
    {
        public RaptorBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), null, null);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        public override void AddTriggers()
        {
            // The count includes this golem itself if it is in play with game text. So a lone
            // Raptor Bot deals 2, and with two other golems it deals 4.
            Func<Card, int?> damageAmount = (Card target) => new int?(this.GetNumberOfMechanicalGolemsInPlay() + 1);
            // The fixed amount passed here is 0. The damage comes from the damageAmount delegate
            // given as the last argument.
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => true, TargetType.SelectTarget, 0, DamageType.Melee, false, false, 1, 1, null, damageAmount);
        }

        private int GetNumberOfMechanicalGolemsInPlay()
        {
            return (from c in base.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsMechanicalGolem, true)
                    select c).Count<Card>();
        }
    }
}
