/*
 * A one-shot play deals four damage instances from the character card: 2 cold to a chosen target,
 * 2 fire to a different chosen target, then 1 cold and 1 fire to itself. The first selection is
 * kept in targets so that the fire step can exclude it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class HoarfireCardController : CardController
    {
        public HoarfireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // Receives the selection decision of the cold step. The fire step's filter reads it,
            // so the cold step has to run first.
            var targets = new List<SelectCardDecision>();
            IEnumerator dealDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Cold, storedResultsDecision: targets);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamageE);
            }
            // The filter runs during this selection, after targets has been filled, and rejects
            // the card picked for the cold damage. If target A took the 2 cold, A cannot be chosen
            // for the 2 fire.
            IEnumerator fireDamageE = this.SelectTargetAndDealDamage(this.CharacterCard, 2, DamageType.Fire, additionalCriteria: (Card card) => !targets.Select((SelectCardDecision d) => d.SelectedCard).Contains(card));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(fireDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(fireDamageE);
            }
            // The two self-damage instances come after the outgoing damage and resolve as separate
            // actions, cold first and then fire.
            IEnumerator selfColdDamageE = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Cold);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selfColdDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selfColdDamageE);
            }
            IEnumerator selfFireDamageE = this.DealDamage(this.CharacterCard, this.CharacterCard, 1, DamageType.Fire);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selfFireDamageE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selfFireDamageE);
                yield return null;
            }
            yield break;
        }
    }
}
