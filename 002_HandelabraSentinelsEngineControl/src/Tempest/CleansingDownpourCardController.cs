/*
 * Implements a power that has every card matching IsHero gain 2 HP, with the hero turn taker
 * controller passed to GainHP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class CleansingDownpourCardController : CardController
    {
        public CleansingDownpourCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            IEnumerator gain = GainHP(HeroTurnTakerController, c => c.IsHero, 2);
            // Under Unity the engine steps through the coroutine itself. Otherwise
            // ExhaustCoroutine finishes it before the single yield.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(gain);
            }
            else
            {
                GameController.ExhaustCoroutine(gain);
                yield return null;
            }
        }
    }
}
