/*
 * Golem card that grants extra phase actions. Play adds one play-card and one draw-card action
 * through AddAdditionalPhaseActionPlay, and AddTriggers registers triggers that add one of each
 * for turns of this card's turn taker.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class SwiftBotCardController : MechanicalGolemCardController
    {
        public SwiftBotCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            IEnumerator playCoroutine = AddAdditionalPhaseActionPlay(Phase.PlayCard, 1);
            IEnumerator drawCoroutine = AddAdditionalPhaseActionPlay(Phase.DrawCard, 1);
            // The extra play is added before the extra draw in both coroutine modes.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playCoroutine);
                yield return GameController.StartCoroutine(drawCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(playCoroutine);
                GameController.ExhaustCoroutine(drawCoroutine);
                yield return null;
            }
        }

        public override void AddTriggers()
        {
            // Limited to this card's own turn taker, so other players' turns get no extra actions.
            AddAdditionalPhaseActionTrigger((tt) => tt == TurnTaker, Phase.PlayCard, 1);
            AddAdditionalPhaseActionTrigger((tt) => tt == TurnTaker, Phase.DrawCard, 1);
        }
    }
}
