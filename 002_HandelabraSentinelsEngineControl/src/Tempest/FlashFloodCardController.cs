/*
 * Plays a card that lets the hero player select environment cards to destroy, with 2 passed as the
 * count.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class FlashFloodCardController : CardController
    {
        public FlashFloodCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Cards qualify only through IsEnvironment. "environment" is the label carried by that
            // criterion.
            IEnumerator destroy = SelectAndDestroyCards(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), 2, false, 0);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(destroy);
            }
            else
            {
                this.GameController.ExhaustCoroutine(destroy);
                yield return null;
            }
            yield break;
        }
    }
}
