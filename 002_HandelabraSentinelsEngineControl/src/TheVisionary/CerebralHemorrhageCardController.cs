/*
 * Deals psychic damage from this hero's character card to targets the hero selects when the card
 * is played.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class CerebralHemorrhageCardController : CardController
    {
        public CerebralHemorrhageCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // 2 is the damage amount, 3 the number of targets, and the nullable 0 is passed as the
            // required number of targets.
            IEnumerator coroutine = base.SelectTargetsAndDealDamage(this.CharacterCard, 2, DamageType.Psychic, 3, false, new int?(0), false, false, false);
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
