/*
 * Reveals cards from the environment deck through the shared deck-revealer logic, with no player
 * choice of deck.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class PropheticVisionCardController : DeckRevealerCardController
    {
        public PropheticVisionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //Reveal cards from the environment deck.
            this.TurnTakerControllerDeckToReveal = this.GameController.FindEnvironmentTurnTakerController();

            // The environment controller was stored just before this call, so base.Play reveals
            // from that deck.
            IEnumerator e = base.Play();

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);

            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
