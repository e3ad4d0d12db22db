/*
 * Song card whose only step here, Perform, lets this hero pick targets to each gain 1 HP, up to 5
 * of them. The helper runs through the usual Unity-or-exhaust branch.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class RhapsodyOfVigorCardController : SongCardController
    {
        public RhapsodyOfVigorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// No ActivateAccompany override is declared in this class.
        /// </summary>
        public override IEnumerator ActivatePerform()
        {
            // Select up to 5 targets and they gain 1HP
            IEnumerator coroutine = SelectAndGainHP(this.HeroTurnTakerController, 1, false, null, 5, 0, false);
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
