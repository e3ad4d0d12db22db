/*
 * Adds one start-of-turn trigger that fires only on the turn of this card's own turn taker and has
 * the character card deal 1 cold damage to the cards that are not heroes.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class ColdSnapCardController : CardController
    {
        public ColdSnapCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The condition tt == this.TurnTaker keeps every other turn taker's start of turn from
            // firing the response.
            AddStartOfTurnTrigger(tt => tt == this.TurnTaker, StartOfTurnResponse, TriggerType.DealDamage);
        }
        private IEnumerator StartOfTurnResponse(PhaseChangeAction phaseChange)
        {
            // The amount is fixed at 1, and the predicate leaves out any card whose IsHero is
            // true. The branch below either yields the engine's StartCoroutine or passes the
            // enumerator to ExhaustCoroutine.
            IEnumerator dealDamageE = this.DealDamage(this.CharacterCard, (Card card) => !card.IsHero, 1, DamageType.Cold);
            if (base.UseUnityCoroutines)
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
