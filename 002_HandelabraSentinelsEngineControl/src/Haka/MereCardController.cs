/*
 * Power of a card controller: the hero character card deals one chosen target 2 melee damage, then
 * the hero draws one card. Each step is a nested coroutine, and the draw starts only after the
 * damage coroutine has finished, in either coroutine mode.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    public class MereCardController : CardController
    {
        public MereCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            // "Haka deals 1 target 2 melee damage."
            IEnumerator dealDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Melee);
            // In synchronous mode ExhaustCoroutine drains the damage coroutine completely, so the
            // damage is resolved before the draw is even created.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }

            // "Draw a card."
            IEnumerator drawE = DrawCard(HeroTurnTakerController.HeroTurnTaker);
            // The draw goes to this controller's own hero turn taker, with the same two-mode
            // pattern.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawE);
                yield return null;
            }
            yield break;
        }
    }
}
