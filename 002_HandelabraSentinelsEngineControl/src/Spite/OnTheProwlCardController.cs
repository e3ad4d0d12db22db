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
            IEnumerator action1 = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVictim, "victim"));

            // Runs after the destroy, so the victim put into play here cannot be the one
            // destroyed.
            IEnumerator action2 = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsVictim, "victim"), 1);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(action1);
                yield return GameController.StartCoroutine(action2);
            }
            else
            {
                GameController.ExhaustCoroutine(action1);
                GameController.ExhaustCoroutine(action2);
            }
            yield break;
        }
    }
}
