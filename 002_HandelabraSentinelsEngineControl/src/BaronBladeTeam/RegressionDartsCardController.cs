/*
 * When played, the character card deals 1 toxic damage to the 2 hero targets with the highest HP.
 * Each damage action is passed to a response that stops that target from dealing damage until the
 * start of the next turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class RegressionDartsCardController : CardController
    {
        public RegressionDartsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The helper text's (1, 2) matches rank 1 and the two targets that are passed below.
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }

        public override IEnumerator Play()
        {
            // In order, the arguments give rank 1, amount 1 and 2 targets, and the response
            // delegate runs once for each DealDamageAction.
            IEnumerator coroutine = base.DealDamageToHighestHP(base.CharacterCard, 1, (Card c) => c.IsHero, 1, DamageType.Toxic, false, false, null, 2, new Func<DealDamageAction, IEnumerator>(this.TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), null, false);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
                // The Unity path ends here, so the exhaust and the null yield below run only
                // without Unity coroutines.
                yield break;
            }
            this.GameController.ExhaustCoroutine(coroutine);
            yield return null;
        }
    }
}
