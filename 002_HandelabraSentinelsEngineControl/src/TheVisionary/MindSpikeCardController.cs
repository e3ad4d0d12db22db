/*
 * Deals 3 psychic damage from this hero's character card to one target the hero selects when
 * played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class MindSpikeCardController : CardController
    {
        public MindSpikeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Only one target is picked here, so the full 3 damage lands on it.
            IEnumerator coroutine = base.SelectTargetAndDealDamage(this.CharacterCard, 3, DamageType.Psychic, false, false, null, null, null, false, false, null, null, false, null, null);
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
