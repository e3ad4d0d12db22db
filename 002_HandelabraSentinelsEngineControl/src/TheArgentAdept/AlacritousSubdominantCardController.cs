/*
 * A song card with two abilities. Perform lets a chosen hero play a card. Accompany lets a power
 * be used, after which the song destroys itself, but only if a power was actually used.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class AlacritousSubdominantCardController : SongCardController
    {
        public AlacritousSubdominantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // The selection goes through this hero's controller, and the chosen hero is the one
            // who plays.
            IEnumerator coroutine = this.SelectHeroToPlayCard(base.HeroTurnTakerController, false, true, false, null, null, null, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator ActivateAccompany()
        {
            // SelectAndUsePower records its decision here, and WasPowerUsed reads it afterward to
            // decide whether the song is spent.
            List<UsePowerDecision> storedResults = new List<UsePowerDecision>();
            IEnumerator coroutine = this.SelectAndUsePower(base.HeroTurnTakerController, true, null, storedResults, false, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If the stored result shows no power used, the song stays in play for later
            // activations.
            if (base.WasPowerUsed(storedResults))
            {
                // Destruction comes only after the power has fully resolved, because the check
                // depends on the stored result of that selection.
                coroutine = base.DestroyCard(base.Card, false, null, null, null, null, null, null);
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
            yield break;
        }
    }
}
