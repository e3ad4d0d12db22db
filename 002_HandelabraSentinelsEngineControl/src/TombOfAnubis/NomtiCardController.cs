/*
 * Card that, at the end of its owner's turn, deals 4 melee damage to the non-environment target
 * with the second highest HP.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class NomtiCardController : CardController
    {
        /// <summary>
        /// The display uses rank 2 and count 1, matching the target that the end-of-turn damage
        /// picks.
        /// </summary>
        public NomtiCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
            //display highest hp target
            this.SpecialStringMaker.ShowNonEnvironmentTargetWithHighestHP(2, 1);
        }

        public override void AddTriggers()
        {
            //At the end of your turn, Nomti deals the non-environment target with the second highest HP 4 melee damage.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Asks for rank 2, one target, and 4 melee damage. For example, with non-environment
            // targets at 20, 15 and 10 HP, the one at 15 HP is hit.
            IEnumerator damage = this.DealDamageToHighestHP(base.Card, 2, (Card card) => !card.IsEnvironment, 4, DamageType.Melee, false, false, null, 1);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(damage);
            }
            else
            {
                GameController.ExhaustCoroutine(damage);
            }

            yield break;
        }

    }
}
