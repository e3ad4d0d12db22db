/*
 * On play, lowers its own HP by 25 and destroys itself if that leaves 0 or less. While in play, it
 * gains H HP at the start of its turn taker's turn and deals lightning damage to non-device
 * targets at the end of that turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronIV
{
    public class PartialOmniDroneCardController : CardController
    {
        public PartialOmniDroneCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The current HP is read before SetHP runs. Example: at 30 HP the card is set to 5 and
            // stays. At 25 it is set to 0, and the check below destroys it.
            IEnumerator coroutine = SetHP(base.Card, base.Card.HitPoints.Value - 25);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // HitPoints is read again here, after SetHP has finished, so the check sees the new
            // value.
            if (base.Card.HitPoints.Value <= 0)
            {
                coroutine = DestroyCard(base.Card, false, null, null, null, null, null, null);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => GainHP(Card, H), TriggerType.GainHP);
            AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsDevice, TargetType.All, 2, DamageType.Lightning, false, false, 1, 1, null, null);
        }
    }
}
