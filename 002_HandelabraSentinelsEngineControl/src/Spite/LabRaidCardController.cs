/*
 * Card that destroys environment cards, then reveals cards from its own turn taker's deck until it
 * finds one more drug than the number destroyed. The drugs found are put into play and the other
 * revealed cards are returned.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //Destroy environment cards. Reveal cards until one more drug than the number destroyed is found and put them into play.
	public class LabRaidCardController : CardController
	{
		public LabRaidCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            // X is the count of cards actually destroyed. So 0 destroyed still reveals until 1
            // drug is found, and 2 destroyed reveals until 3 drugs are found.
            IEnumerator destroyEnvironmentRoutine = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria(c => c.IsEnvironment), 
                (int X) => RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsDrug, "drug"), X + 1));

            // The reveal lives inside the destroy routine's callback, so it always runs after the
            // destruction count is known.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyEnvironmentRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyEnvironmentRoutine);
            }
            yield break;
        }
    }
}
