/*
 * While in play, responds at the start of this card's own turn taker's turn by having the
 * character card deal 1 lightning damage to cards matching !IsHero.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class ElectricalStormCardController : CardController
    {
        public ElectricalStormCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // The turn check is the only gate. Other turn takers' turns never reach the response.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, new TriggerType[]
            {
                TriggerType.DealDamage
            });
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The PhaseChangeAction argument is unused. The targets are chosen by IsHero alone.
            IEnumerator dealDamageE = DealDamage(base.CharacterCard, (Card card) => !card.IsHero, 1, DamageType.Lightning);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
