/*
 * Implements a one-shot card and a power. Playing the card heals the character card by 1. The
 * power first asks for a damage type among melee, fire and radiant, then has the character card
 * deal 3 damage of that type to one chosen target. Each step is an engine coroutine that is either
 * started under Unity or run to completion in place, so each step finishes before the next one
 * reads its result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class AbsolutionCardController : CardController
    {
        public AbsolutionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Fanatic gains 1 HP.
            IEnumerator gainHPE = base.GainHP(base.CharacterCard, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHPE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHPE);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Fanatic deals 1 target 3 melee, fire, or radiant damage.
            List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
            // The selection fills storedResults, so the read below only works after this coroutine
            // has run.
            IEnumerator typeE = base.SelectDamageType(HeroTurnTakerController, storedResults, new DamageType[] { DamageType.Melee, DamageType.Fire, DamageType.Radiant });
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(typeE);
            }
            else
            {
                GameController.ExhaustCoroutine(typeE);
                yield return null;
            }
            // Takes the first completed decision; the damage step after it depends on that
            // decision holding a type.
            DamageType? selected = storedResults.First(d => d.Completed).SelectedDamageType;

            IEnumerator dealDamageE = SelectTargetAndDealDamage(base.CharacterCard, 3, selected.Value);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
