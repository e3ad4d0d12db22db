/*
 * One-shot card: the character card deals 1 radiant damage to every target not marked as hero, and
 * then every hero target regains 1 HP. The two steps run in that order, each one finishing before
 * the next starts.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Fanatic
{
    public class HolyNovaCardController : CardController
    {
        public HolyNovaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // "Fanatic deals each non-hero target 1 radiant damage."
            IEnumerator damageE = base.DealDamage(CharacterCard, (Card card) => !card.IsHero, 1, DamageType.Radiant);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(damageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(damageE);
                yield return null;
            }
            // "Each hero target regains 1 HP."
            IEnumerator gainHP = GainHP(DecisionMaker, (Card card) => card.IsHero, 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(gainHP);
            }
            else
            {
                base.GameController.ExhaustCoroutine(gainHP);
                yield return null;
            }
            yield break;
        }

    }
}
