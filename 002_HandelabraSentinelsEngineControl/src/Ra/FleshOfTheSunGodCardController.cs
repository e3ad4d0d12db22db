/*
 * Gives Ra's character card immunity to fire damage for as long as Flesh of the Sun God's trigger
 * is active. Its power extends fire immunity to every hero character card through a status effect
 * that lasts until the start of Ra's next turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class FleshOfTheSunGodCardController : CardController
    {
        public FleshOfTheSunGodCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The filter needs both conditions, so only fire damage aimed at Ra's own character
            // card is blocked.
            AddImmuneToDamageTrigger((DealDamageAction dealDamage) => dealDamage.Target == base.CharacterCard && dealDamage.DamageType == DamageType.Fire);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The effect's criteria cover every hero character card and fire only, and it expires
            // at the start of this turn taker's next turn.
            ImmuneToDamageStatusEffect immuneToDamage = new ImmuneToDamageStatusEffect();
            immuneToDamage.TargetCriteria.IsHeroCharacterCard = new bool?(true);
            immuneToDamage.DamageTypeCriteria.AddType(DamageType.Fire);
            immuneToDamage.UntilStartOfNextTurn(base.TurnTaker);
            IEnumerator applyE = base.AddStatusEffect(immuneToDamage, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyE);
                yield return null;
            }
            yield break;
        }
    }
}
