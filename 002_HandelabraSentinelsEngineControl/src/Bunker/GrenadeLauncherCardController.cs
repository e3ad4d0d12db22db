/*
 * The power deals three separate projectile hits from the hero character card, of 2, 2 and 1
 * damage. Each hit goes to a different target, because every later pick excludes the targets
 * already hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class GrenadeLauncherCardController : CardController
    {
        public GrenadeLauncherCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Every damage action is appended to this shared list, so each later selection can
            // filter out targets already hit.
            List<DealDamageAction> targets = new List<DealDamageAction>();
            IEnumerator firstDamage = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Projectile, false, false, null, null, targets);
            // The filter reads the list when this coroutine runs, after the first one has
            // finished. For example, hitting A and then B leaves only targets other than A and B
            // for the 1 damage.
            IEnumerator secondDamage = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Projectile, false, false, (Card c) => !targets.Select((DealDamageAction d) => d.Target).Contains(c), null, targets);
            IEnumerator thirdDamage = SelectTargetAndDealDamage(CharacterCard, 1, DamageType.Projectile, false, false, (Card c) => !targets.Select((DealDamageAction d) => d.Target).Contains(c), null, targets);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(firstDamage);
                yield return GameController.StartCoroutine(secondDamage);
                yield return GameController.StartCoroutine(thirdDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(firstDamage);
                GameController.ExhaustCoroutine(secondDamage);
                GameController.ExhaustCoroutine(thirdDamage);
                yield return null;
            }
        }
    }
}
