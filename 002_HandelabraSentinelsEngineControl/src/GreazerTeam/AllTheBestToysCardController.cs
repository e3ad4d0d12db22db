/*
 * When played, reveals cards from the top of this card's own deck, puts hunter tech cards from
 * among them into play and discards the rest. All of that work happens in one base-class helper,
 * and the method only forwards it to the engine.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.GreazerTeam
{
    public class AllTheBestToysCardController : CardController
    {
        public AllTheBestToysCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // The 5 and the hunter tech criteria go straight to the base helper, which does the
            // revealing, choosing and discarding; a card counts as hunter tech only through its
            // IsHunterTech flag.
            IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, new int?(5), new LinqCardCriteria((Card c) => c.IsHunterTech, "hunter tech", true, false, null, null), true);
            // Under Unity the engine schedules the coroutine; otherwise ExhaustCoroutine runs it
            // to the end before this method yields once.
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
    }
}
