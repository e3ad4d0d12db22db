/*
 * Gives this hero a power that softens environment damage for a round by adding a reduce-damage
 * status effect.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class MassLevitationCardController : CardController
    {
        public MassLevitationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The index argument is not read, so every power index has the same result.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //reduce damage dealt by environment cards by 3 until the start of your next turn
            var reduceDamageSE = new ReduceDamageStatusEffect(3);
            // Limits the reduction to damage whose source is an environment card; an environment
            // hit of 5 drops to 2.
            reduceDamageSE.SourceCriteria.IsEnvironment = true;
            // The effect lapses when this card's turn taker next starts a turn, so it spans every
            // other turn in between.
            reduceDamageSE.UntilStartOfNextTurn(this.TurnTaker);
            var coroutine = this.AddStatusEffect(reduceDamageSE, true);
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
    }
}
