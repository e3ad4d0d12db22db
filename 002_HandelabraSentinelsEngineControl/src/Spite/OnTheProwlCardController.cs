/*
 * Card that destroys one victim, then reveals cards from its own turn taker's deck until a victim
 * turns up, puts that victim into play and returns the other revealed cards. The destroy routine
 * is started first, so the victim to destroy is chosen before the new one arrives.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //Destroy a victim. Put a victim from your deck into play.
    public class OnTheProwlCardController : CardController
    {
        public OnTheProwlCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            //Destroy a victim
            IEnumerator destroyVictimRoutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVictim, "victim"));

            // The final 1 is how many matching cards to find and put into play.
            IEnumerator revealRoutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsVictim, "victim"), 1);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyVictimRoutine);
                yield return GameController.StartCoroutine(revealRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyVictimRoutine);
                GameController.ExhaustCoroutine(revealRoutine);
            }
            yield break;
        }
    }
}
