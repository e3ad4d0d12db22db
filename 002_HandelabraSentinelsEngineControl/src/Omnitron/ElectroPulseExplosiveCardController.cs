/*
 * At the start of its owner's turn, this card deals lightning damage to every hero target, equal
 * to its own current hit points.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class ElectroPulseExplosiveCardController : CardController
    {
        public ElectroPulseExplosiveCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The amount is given as a function that returns this card's current HitPoints, so a
            // card at 5 HP deals 5 to each hero target.
            IEnumerator dealDamageE = DealDamage(this.Card, (Card card) => card.IsHero && card.IsTarget, (Card card) => this.Card.HitPoints, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
