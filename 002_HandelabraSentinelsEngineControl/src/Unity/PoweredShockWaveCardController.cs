/*
 * Card effect that deals lightning damage from the hero's character card to each villain card. The
 * amount is one more than the number of mechanical golems in play with game text.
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
    public class PoweredShockWaveCardController : CardController
    {
        public PoweredShockWaveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows the same golem count that sets the damage, so players can see the amount in
            // advance.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsMechanicalGolem, "mechanical golem", true, false, null, null), null, null);
        }

        public override IEnumerator Play()
        {
            // The amount is a delegate rather than a fixed number, so the golem count is taken
            // when the engine asks for it. For example, 2 golems in play give 3 damage, and 0
            // golems still give 1.
            Func<Card, int?> damageAmount = (Card target) => new int?(this.GetNumberOfMechanicalGolemsInPlay() + 1);
            IEnumerator coroutine = this.DealDamage(this.CharacterCard, (Card c) => this.IsVillain(c), damageAmount, DamageType.Lightning, false, false, null, null, null, false, null, null);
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

        /// <summary>
        /// Counts cards found by the engine that are mechanical golems, in play and showing game
        /// text. Golems without game text do not count.
        /// </summary>
        private int GetNumberOfMechanicalGolemsInPlay()
        {
            return (from c in base.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsMechanicalGolem, true)
                    select c).Count<Card>();
        }
    }
}
