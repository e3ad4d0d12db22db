/*
 * At the start of its owner's turn, this card deals energy damage to the hero target with the
 * highest HP. The amount equals the number of hero ongoing and equipment cards in play. The amount
 * is a delegate, so the engine counts those cards when it evaluates it, not when triggers are
 * added. The constructor's special strings show the same target and count to players.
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

    public class LEpeisteCardController : CardController
    {
        public LEpeisteCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);

            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || base.IsEquipment(c)), "hero ongoing and equipment"));
        }

        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The count needs IsInPlayAndHasGameText; with two hero ongoings and one equipment in
            // play the target takes 3, and with none the amount is 0.
            var coroutine = base.DealDamageToHighestHP(base.Card, 1, (Card card) => card.IsHero, (Card card) => new int?(base.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHero && (c.IsOngoing || base.IsEquipment(c)), true).Count()), DamageType.Energy, false, false, null, null, null, null, false);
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
