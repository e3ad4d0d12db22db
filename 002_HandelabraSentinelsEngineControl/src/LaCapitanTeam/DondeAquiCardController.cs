/*
 * Has the villain character hit the healthiest hero target hard and the weakest lightly: first 3
 * melee to the hero target with the highest HP, then 2 energy to the one with the lowest HP.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class DondeAquiCardController : CardController
    {
        public DondeAquiCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            var highest = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Melee);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(highest);
            }
            else
            {
                this.GameController.ExhaustCoroutine(highest);
                yield return null;
            }
            // Lowest HP is judged after the first hit lands. With hero targets at 12 and 10 HP and
            // the 3 landing unmodified, the 12 drops to 9 and that same target also takes the 2.
            var lowest = DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Energy);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(lowest);
            }
            else
            {
                this.GameController.ExhaustCoroutine(lowest);
                yield return null;
            }

        }





    }
}
