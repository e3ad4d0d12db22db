/*
 * The Idealist's power: this character card deals 2 psychic damage to one target the player
 * selects.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class TheIdealistCharacterCardController : SentinelHeroCharacterCardController
    {
        public TheIdealistCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// The damage source is this controller's own card, the character card using the power.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //The Idealist: 2 Psychic damage to one target.

            IEnumerator coroutine = SelectTargetAndDealDamage(Card, 2, DamageType.Psychic);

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
