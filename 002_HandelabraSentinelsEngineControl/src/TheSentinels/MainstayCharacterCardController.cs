/*
 * Mainstay's power adds a status effect that reduces damage by 1 to every character card owned by
 * this turn taker, until the start of that turn taker's next turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class MainstayCharacterCardController : SentinelHeroCharacterCardController
    {
        public MainstayCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Mainstay: Until the start of your next turn, all Sentinels take 1 less damage from each damage source.

            ReduceDamageStatusEffect effect = new ReduceDamageStatusEffect(1);
            // IsCharacter together with OwnedBy covers all of the team's character cards, not only
            // Mainstay; OutputString names the team in the effect's text.
            effect.TargetCriteria.IsCharacter = true;
            effect.TargetCriteria.OwnedBy = TurnTaker;
            effect.TargetCriteria.OutputString = TurnTaker.Name;
            // The effect ends at the start of this turn taker's next turn, so it covers every turn
            // in between.
            effect.UntilStartOfNextTurn(TurnTaker);

            IEnumerator coroutine = AddStatusEffect(effect);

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
