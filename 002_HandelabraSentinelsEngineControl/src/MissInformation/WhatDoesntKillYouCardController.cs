/*
 * Raises all damage from villain sources by 1. At the start of the villain turn, it also plays the
 * top card of the villain deck when no diversion is in play. The special string shows how many
 * diversions are in play, which tells whether the start-of-turn play will happen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class WhatDoesntKillYouCardController : CardController
    {
        public WhatDoesntKillYouCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsDiversion, "diversion"));
        }

        public override void AddTriggers()
        {
            // The criteria test the damage source, not the target, so villain damage to any target
            // is raised. Example: 3 damage becomes 4.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.IsVillain;
            //Whenever a villain target would deal damage, increase that damage by 1.
            AddIncreaseDamageTrigger(criteria, 1);

            AddStartOfTurnTrigger(tt => tt == TurnTaker, PlayCardIfNoDiversionResponse, TriggerType.PlayCard);

        }

        private IEnumerator PlayCardIfNoDiversionResponse(PhaseChangeAction phaseChange)
        {
            //Play the top card of the villain deck if there are no {Diversion} cards in play.
            if(FindCardsWhere((Card c) => c.IsDiversion && c.IsInPlayAndHasGameText, false).Count() == 0)
            {
                // Reached only when no diversion is in play with game text; a diversion in play
                // without game text counts as absent here.
                IEnumerator coroutine = PlayTopCardOfDeck(this.TurnTakerController, false, 1);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
