/*
 * Adds an end-of-turn trigger that fires on its owner's turn and deals 5 melee damage to a target
 * chosen by highest-HP ranking, always excluding this card itself. The constructor's display
 * passes the same 2 and 1 and the same exclusion, so what it shows matches the damage call.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class EnragedTRexCardController : CardController
    {
        public EnragedTRexCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        { 
            this.SpecialStringMaker.ShowHighestHP(2, ( ()=>1 ), new LinqCardCriteria(c => c != Card, "other than Enraged T-Rex", false, true, "target", "targets"));
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, EndOfTurnResponse, TriggerType.DealDamage);
        }

        /// <summary>
        /// Entering play has no effect of its own; Play only yields once.
        /// </summary>
        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator EndOfTurnResponse(PhaseChangeAction action)
        {
            IEnumerator coroutine = DealDamageToHighestHP(Card, 2, (Card c) => c != this.Card, 5, DamageType.Melee, false, false, null, 1, null);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;
        }

    }
}
