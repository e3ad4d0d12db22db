/*
 * Card that, while in play, reduces damage dealt to environment cards by 1. At the end of its
 * owner's turn, it deals 1 melee damage to each non-environment card that the damage criteria
 * selects.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class MdjaiCardController : CardController
    {
        public MdjaiCardController(Card card, TurnTakerController turnTakerController) : base (card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //Reduce damage dealt to environment cards by 1.
            this.AddReduceDamageTrigger((Card c) => c.IsEnvironment, 1);
            //At the end of your turn, Mdjai deals each non-environment target 1 melee damage.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DealDamageResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Environment cards are excluded here, so the environment damage reduction above never
            // lowers this hit.
            IEnumerator dealDamage = this.DealDamage(base.Card, (Card card) => !card.IsEnvironment, 1, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }

            yield break;
        }

    }
}
