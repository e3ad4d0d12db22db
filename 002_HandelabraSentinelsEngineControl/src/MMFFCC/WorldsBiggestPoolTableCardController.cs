/*
 * At the end of this card's own turn, this card deals 2 projectile damage to the hero target with
 * the highest HP. It then does the same to the villain target with the highest HP. The constructor
 * shows both picks in the card's special strings. Each call ranks by HP and hits only the single
 * top target (ranking 1, one target).
 */
using Handelabra;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
    public class WorldsBiggestPoolTableCardController : CardController
    {
        public WorldsBiggestPoolTableCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Display the hero and villain targets with the highest HP
            base.SpecialStringMaker.ShowHeroTargetWithHighestHP();
            base.SpecialStringMaker.ShowVillainTargetWithHighestHP();
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage, null);
        }

        IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The hero hit resolves first. Off Unity, both iterators are exhausted in that order
            // before one yield, so the villain pick is made only after the hero damage has
            // resolved.
            IEnumerator heroDamageCoroutine = DealDamageToHighestHP(
                source: Card,
                ranking: 1,
                targetCriteria: (Card c) => c.IsHero,
                amount: 2,
                type: DamageType.Projectile,
                isIrreducible: false,
                optional: false,
                storedResults: null,
                numberOfTargets: 1,
                addStatusEffect: null,
                damageSourceInfo: null
            );
            // The damage is neither irreducible nor optional, so reductions apply and it cannot be
            // declined.
            IEnumerator villainDamageCoroutine = DealDamageToHighestHP(
                source: Card,
                ranking: 1,
                targetCriteria: (Card c) => c.IsVillain,
                amount: 2,
                type: DamageType.Projectile,
                isIrreducible: false,
                optional: false,
                storedResults: null,
                numberOfTargets: 1,
                addStatusEffect: null,
                damageSourceInfo: null
            );
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(heroDamageCoroutine);
                yield return GameController.StartCoroutine(villainDamageCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(heroDamageCoroutine);
                GameController.ExhaustCoroutine(villainDamageCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
