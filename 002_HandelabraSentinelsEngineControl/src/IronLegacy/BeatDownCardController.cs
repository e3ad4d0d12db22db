using System;
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    /// <summary>
    /// One-shot card that hits the H - 2 lowest-HP hero targets and stops them dealing damage.
    /// </summary>
    public class BeatDownCardController : CardController
    {
        public BeatDownCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Displays the same H - 2 count the Play method targets, so the two must change
            // together.
            this.SpecialStringMaker.ShowHeroTargetWithLowestHP(1, H - 2);
        }

        public override IEnumerator Play()
        {
            //Iron Legacy deals the H - 2 hero targets with the lowest HP H - 2 melee damage each. Those targets cannot deal damage until the start of your next turn.
            IEnumerator coroutine;
            // With 4 heroes, 2 targets take 2 each. With 2 heroes both the count and the amount
            // are 0.
            coroutine = DealDamageToLowestHP(CharacterCard, 1, (Card c) => c.IsHero, H - 2, DamageType.Melee, false, false, null, H - 2, null, new Func<DealDamageAction, IEnumerator>(TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse));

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
