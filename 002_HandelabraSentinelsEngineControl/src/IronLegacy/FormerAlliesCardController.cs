/*
 * When played, each player discards 1 card, and then the villain plays the top card of its own
 * deck through the TurnTakerController that owns this card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.IronLegacy
{
    public class FormerAlliesCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public FormerAlliesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            var discard = this.EachPlayerDiscardsCards(1, 1, null, true, null, false, null);
            var villainPlay = this.PlayTopCardOfDeck(this.TurnTakerController, false, 1, false, null,null,null, false, null, false, false);
            if (base.UseUnityCoroutines)
            {
                // The discards finish before the villain card is played, in both the Unity and
                // exhausted paths, so any card played sees hands already reduced.
                yield return base.GameController.StartCoroutine(discard);
                yield return base.GameController.StartCoroutine(villainPlay);
            }
            else
            {
                base.GameController.ExhaustCoroutine(discard);
                base.GameController.ExhaustCoroutine(villainPlay);
                yield return null;
            }
            yield break;
        }
    }
}
