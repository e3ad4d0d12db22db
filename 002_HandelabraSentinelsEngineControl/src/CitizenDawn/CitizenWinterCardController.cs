/*
 * Shows a Citizen card whose effect is an end-of-turn trigger on its owner's turn: this card deals
 * 2 cold damage to the cards matched by IsHero. Playing it does nothing beyond putting the card
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.CitizenDawn
{
    public class CitizenWinterCardController : CardController
    {
        public CitizenWinterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealDamageResponse(p), TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        /// <summary>
        /// Waits on the engine in Unity mode, or otherwise runs the damage to completion before
        /// returning; the trailing yield break only ends the iterator.
        /// </summary>
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            IEnumerator dealDamageE = DealDamage(base.Card, (Card c) => c.IsHero, 2, DamageType.Cold);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
