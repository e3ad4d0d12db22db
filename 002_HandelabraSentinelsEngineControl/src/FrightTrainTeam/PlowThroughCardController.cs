/*
 * When played, the villain character card deals the non-villain target with the lowest HP 2 melee
 * damage. The constructor shows the lowest-HP non-villain targets in advance.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class PlowThroughCardController : CardController
    {
        public PlowThroughCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Useful to see what the dealt damage will be.
            this.SpecialStringMaker.ShowNonVillainTargetWithLowestHP(1, 2);
        }

        public override IEnumerator Play()
        {
            // Any target that is not a villain qualifies, not only hero targets.
            IEnumerator coroutine = DealDamageToLowestHP(CharacterCard, 1, (Card c) => !c.IsVillain, 2, DamageType.Melee, false, false, null, 2);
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
