/*
 * Resolves a card play in which the character card deals 4, then 3, then 2 lightning damage to
 * targets the player selects. All three selections write their damage actions into one shared
 * list. The second and third hits cannot go to any target already in that list, so the three
 * coroutines must run in this order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class ChainLightningCardController : CardController
    {
        public ChainLightningCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Shared by all three selections. Each adds its damage action here, and the later
            // filters read it.
            List<DealDamageAction> targets = new List<DealDamageAction>();
            IEnumerator firstDamage = SelectTargetAndDealDamage(base.CharacterCard, 4, DamageType.Lightning, false, false, null, null,
                targets);
            // The filter is evaluated during selection, not when it is built, so it already sees
            // the target hit by the first selection.
            IEnumerator secondDamage = SelectTargetAndDealDamage(base.CharacterCard, 3, DamageType.Lightning, true, false, c => !targets.Select(d => d.Target).Contains(c), null, targets);
            IEnumerator thirdDamage = SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Lightning, true, false, c => !targets.Select(d => d.Target).Contains(c), null, targets);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(firstDamage);
                yield return GameController.StartCoroutine(secondDamage);
                yield return GameController.StartCoroutine(thirdDamage);
            }
            else
            {
                // ExhaustCoroutine runs each one to completion before the next starts.
                GameController.ExhaustCoroutine(firstDamage);
                GameController.ExhaustCoroutine(secondDamage);
                GameController.ExhaustCoroutine(thirdDamage);
                yield return null;
            }
        }
    }
}
