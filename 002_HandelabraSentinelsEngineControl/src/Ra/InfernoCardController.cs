/*
 * Runs Inferno: Ra deals 3 fire damage to one chosen target, then 1 fire damage to further chosen
 * targets that were not hit by the first step. The first step fills the targets list with its
 * DealDamageAction results, and the second step reads that list to exclude those cards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class InfernoCardController : CardController
    {
        public InfernoCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Filled by the first damage coroutine; it must be fully run before the second
            // selection reads it.
            List<DealDamageAction> targets = new List<DealDamageAction>();
            IEnumerator damageE = base.SelectTargetAndDealDamage(base.CharacterCard, 3, DamageType.Fire, false, false, null, null, targets, false, false, null, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            // Five is passed as the number of targets, and the filter skips any card already in
            // targets, so the first target cannot also take the 1 damage. The query inside the
            // filter runs on every call, so it always sees the finished list.
            IEnumerator damage2E = base.SelectTargetsAndDealDamage(base.CharacterCard, 1, DamageType.Fire, 5, false, new int?(0), false, false, false, (Card card) => !(from d in targets
                                                                                                                                                                   select d.Target).Contains(card), null, null, null, null, false, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damage2E);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damage2E);
                yield return null;
            }
            yield break;
        }
    }
}
