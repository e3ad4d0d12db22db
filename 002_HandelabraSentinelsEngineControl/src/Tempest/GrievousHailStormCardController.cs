/*
 * Implements a power in which the character card deals 2 cold damage to cards matching !IsHero.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class GrievousHailStormCardController : CardController
    {
        public GrievousHailStormCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Uses the same criterion as ElectricalStormCardController, but deals 2 cold damage
            // instead of 1 lightning.
            IEnumerator dealDamageE = DealDamage(base.CharacterCard, (Card card) => !card.IsHero, 2, DamageType.Cold);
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
