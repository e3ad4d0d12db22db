/*
 * One-shot card that switches the hero to huge form, then has the character card deal 4 melee
 * damage to one chosen target and 1 projectile damage to each target.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class TectonicChokeslamCardController : SkyScraperOneShotCardController
    {
        public TectonicChokeslamCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // base.Play reads SwitchToForm, so it must be set here before play.
            SwitchToForm = HugeCharacterCard;
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = base.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The player picks one target, and the character card is the source.
            coroutine = SelectTargetAndDealDamage(CharacterCard, 4, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // c.IsTarget matches every target, including the hero's own cards and the target just
            // hit for 4, which then takes 5 in total.
            coroutine = DealDamage(CharacterCard, (Card c) => c.IsTarget, 1, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
