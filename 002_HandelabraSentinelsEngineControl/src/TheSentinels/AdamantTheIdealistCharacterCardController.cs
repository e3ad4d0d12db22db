/*
 * Gives a Sentinels hero character a power: deal one chosen target 1 psychic damage. If that
 * damage lands on a target still in play, damage that target deals is reduced by 1 until the start
 * of this turn taker's next turn or until it leaves play.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class AdamantTheIdealistCharacterCardController : SentinelHeroCharacterCardController
    {
        public AdamantTheIdealistCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // ReduceDamageResponse runs after the damage and receives the resulting
            // DealDamageAction.
            IEnumerator coroutine = SelectTargetAndDealDamage(Card, 1, DamageType.Psychic, false, false, null, null, null, false, false, null, ReduceDamageResponse);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        private IEnumerator ReduceDamageResponse(DealDamageAction dd)
        {
            // There is no effect if the damage was prevented, or if the hit left the target out of
            // play or without game text.
            if (dd.DidDealDamage && dd.Target.IsInPlayAndHasGameText)
            {
                ReduceDamageStatusEffect status = new ReduceDamageStatusEffect(1);
                // The reduction applies only to damage whose source is the damaged target.
                status.SourceCriteria.IsSpecificCard = dd.Target;
                status.UntilStartOfNextTurn(TurnTaker);
                status.UntilCardLeavesPlay(dd.Target);

                IEnumerator coroutine = AddStatusEffect(status);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
