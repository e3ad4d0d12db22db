/*
 * A one-shot in which the character card deals 2 melee damage to one target the player selects.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class TerribleTechStrikeCardController : ChronoRangerOneShotCardController
    {
        public TerribleTechStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ChronoRangerOneShotPlay()
        {
            // Example: a target at 5 HP ends at 3 before increases or reductions. ByAnyMeans, for
            // instance, adds 1 if the target is a bounty target.
            IEnumerator coroutine = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }
    }
}
