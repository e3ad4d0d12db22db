/*
 * Play effect of a card controller: the hero character card picks one target and deals it 3 melee
 * damage, and the play ends once that damage has resolved.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    public class ElbowSmashCardController : CardController
    {
        public ElbowSmashCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // "Haka deals 1 target 3 melee damage."
            IEnumerator dealDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, 3, DamageType.Melee);
            // Unity mode hands the nested damage coroutine to the game controller's scheduler;
            // otherwise ExhaustCoroutine runs it to the end here before one empty step is yielded.
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
