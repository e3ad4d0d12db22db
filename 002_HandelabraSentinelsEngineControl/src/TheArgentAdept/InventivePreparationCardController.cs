/*
 * Song card. Perform has each player look at the top card of their deck and either replace it or
 * discard it. Accompany lets a player other than this hero's own turn taker play a card. Both
 * steps are single engine helpers run through the usual Unity-or-exhaust branch.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class InventivePreparationCardController : SongCardController
    {
        public InventivePreparationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator ActivatePerform()
        {
            // Each player looks at the top card of their deck, then replaces it or discards it
            IEnumerator coroutine = EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt();
            // The engine helper handles every player's look-and-choose, so this method only waits
            // for it to finish.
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

        public override IEnumerator ActivateAccompany()
        {
            // Another player may play a card
            IEnumerator coroutine = SelectHeroToPlayCard(this.HeroTurnTakerController, false, true, false, null, null, new LinqTurnTakerCriteria((TurnTaker h) => h != this.TurnTaker, () => "active heroes other than " + this.TurnTaker.Name), false, true);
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
