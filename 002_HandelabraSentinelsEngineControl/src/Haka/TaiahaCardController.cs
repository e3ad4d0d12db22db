/*
 * Power in which the hero character card deals 3 melee damage to each of up to 2 chosen targets.
 * Target choice and damage run as one nested coroutine.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Haka
{
    public class TaiahaCardController : CardController
    {
        public TaiahaCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            // "Haka deals up to 2 targets 3 melee damage each."
            IEnumerator dealDamageE = this.SelectTargetsAndDealDamage(this.CharacterCard, 3, DamageType.Melee, 2, false, 0);
            // Whichever mode runs it, the selection and all damage finish before the yield break
            // below ends the power.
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
