/*
 * Song card whose Perform step has this hero's character card deal 1 cold damage and then 1 fire
 * damage. Each hit goes to a separately selected target.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class ScherzoOfFrostAndFlameCardController : SongCardController
    {
        public ScherzoOfFrostAndFlameCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // Deal 1 cold damage and 1 fire damage
            IEnumerator coldCoroutine = SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Cold);
            // Each call makes its own target selection. Nothing here stops the same target being
            // picked for both hits.
            IEnumerator fireCoroutine = SelectTargetAndDealDamage(this.CharacterCard, 1, DamageType.Fire);
            // The cold hit resolves fully, including its selection, before the fire hit's
            // selection begins.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coldCoroutine);
                yield return GameController.StartCoroutine(fireCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coldCoroutine);
                GameController.ExhaustCoroutine(fireCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
