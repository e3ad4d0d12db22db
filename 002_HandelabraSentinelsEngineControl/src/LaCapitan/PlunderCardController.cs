/*
 * When played, this card destroys hero ongoing or equipment cards, one more than the number of
 * crew cards in play, and then lets villain targets gain 2 HP. The destroy count is passed as a
 * delegate that counts crew cards in play with game text. The HP gain starts only after the
 * destruction has finished.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{

    public class PlunderCardController : CardController
    {
        public PlunderCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsCrew, "crew"));
        }

        /// <summary>
        /// The crew count includes every in-play crew card that has game text; with 2 such cards
        /// the decision maker destroys 3 cards, and with none, 1.
        /// </summary>
        public override IEnumerator Play()
        {
            // Destroy a hero ongoing or equipment for every crew you control plus one.
            var coroutine = this.SelectAndDestroyCards(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing or equipment"), null, false, null, () => this.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCrew, true).Count() + 1, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            // Villain targets gain 2 HP.
            coroutine = this.GainHP(this.DecisionMaker, (Card c) => c.IsVillain, 2, null, false, null, null);
            // Every villain target gains 2 HP here, no matter how many cards the step above
            // destroyed.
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
