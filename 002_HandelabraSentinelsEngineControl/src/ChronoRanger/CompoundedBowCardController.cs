/*
 * A power that hits one chosen target for 1 projectile damage from the character card. If that
 * target is still in play with game text, the player then picks a damage type and hits it again
 * for 1 of that type. The stored selection links the two hits, so the second hit lands on the
 * target chosen for the first.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class CompoundedBowCardController : CardController
    {
        public CompoundedBowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // Passed only as information to the target selection, describing a follow-up hit of 1
            // whose type is marked unknown. This method does not deal it itself.
            List<DealDamageAction> damageSources = new List<DealDamageAction>() { new DealDamageAction(GetCardSource(), new DamageSource(base.GameController, base.CharacterCard), null, 1, DamageType.Cold) { UnknownDamageType = true } };
            IEnumerator coroutine = this.SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Projectile, followUpDamageInformation: damageSources, storedResultsDecision: storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Null if no target was selected.
            Card target = this.GetSelectedCard(storedResults);
            // If the first hit destroyed the target or nothing was chosen, the second hit is
            // skipped.
            if (target != null && target.IsInPlayAndHasGameText)
            {
                List<SelectDamageTypeDecision> typeStoredResults = new List<SelectDamageTypeDecision>();
                coroutine = SelectDamageType(this.DecisionMaker, typeStoredResults);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // A null type means no type was chosen, and the second hit is skipped.
                DamageType? type = this.GetSelectedDamageType(typeStoredResults);
                if (type != null)
                {
                    // Example: a target at 3 HP takes 1 projectile damage, then 1 of the chosen
                    // type, ending at 1 HP before any modifiers.
                    coroutine = DealDamage(this.CharacterCard, target, 1, type.Value);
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
    }
}
