/*
 * Implements a card that, at the end of its owner's turn, has that player play a card from hand
 * and then use a power. At the start of the owner's next turn, the card destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
    public class SlipThroughTimeCardController : CheckPlatingCardController
    {
        public SlipThroughTimeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // Runs only on the owner's turn. Both trigger types are declared so the engine knows
            // this response can play cards and use powers.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => PlayAndPowerResponse(p), new[] { TriggerType.PlayCard, TriggerType.UsePower });
            // Because of this self-destruction at the start of the owner's next turn, the
            // end-of-turn response normally fires only once per copy.
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => this.DestroyCard(this.Card), TriggerType.DestroyCard);
        }

        private IEnumerator PlayAndPowerResponse(PhaseChangeAction p)
        {
            // The card play finishes before a power is selected, so a power on the card just
            // played can be among the choices.
            IEnumerator coroutine = this.SelectAndPlayCardFromHand(this.DecisionMaker, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = this.SelectAndUsePower(this.DecisionMaker, true);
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
