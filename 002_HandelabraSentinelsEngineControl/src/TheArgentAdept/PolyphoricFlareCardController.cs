/*
 * One-shot card. This hero's character card deals itself 2 energy damage, and a power is offered
 * only when that damage actually landed. The damage action is captured in storedResults so the
 * later check can inspect what happened rather than assume the damage went through.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class PolyphoricFlareCardController : CardController
    {
        public PolyphoricFlareCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Deal self 2 energy damage and store the damage dealt
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            // Source and target are both the character card. storedResults receives the resulting
            // DealDamageAction for the check below.
            IEnumerator coroutine = base.DealDamage(this.CharacterCard, this.CharacterCard, 2, DamageType.Energy, 
                storedResults: storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                // The damage must be fully resolved before storedResults is read, which both
                // branches ensure before moving on.
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // If damage was dealt
            if (DidIntendedTargetTakeDamage(storedResults, this.CharacterCard))
            {
                // You may use a power
                coroutine = SelectAndUsePower(this.HeroTurnTakerController, true, null, null, false, false, true);
                // Reached only when the stored action shows the character card took damage. For
                // example, if the 2 damage is reduced to 0, no power is offered.
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }

            }

            yield break;
        }
    }
}
