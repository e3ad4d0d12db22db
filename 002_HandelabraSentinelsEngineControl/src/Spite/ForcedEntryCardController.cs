/*
 * Card that, when played, lets the decision maker play cards lying under the Safe House and then
 * destroys one victim. The play step is started before the destroy step, so a victim brought out
 * from under the Safe House is already in play when the victim to destroy is chosen.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //Play victim under Safe House. Destroy a victim.
	public class ForcedEntryCardController : CardController
	{
		public ForcedEntryCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        public override IEnumerator Play()
        {
            //Play victim from safe house, destroy victim
            var cardsUnderSafeHouse = GameController.FindCardController("SafeHouse").Card.UnderLocation.Cards;

            // Only cards that were under the Safe House at the moment of the read above qualify
            // for the play.
            IEnumerator playRoutine = PlayCards(DecisionMaker, (Card c) => cardsUnderSafeHouse.Contains(c), false, true, null, null, true, null, "cards under Safe House");
            IEnumerator destroyVictimRoutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVictim, "victim"));

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playRoutine);
                yield return GameController.StartCoroutine(destroyVictimRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(playRoutine);
                GameController.ExhaustCoroutine(destroyVictimRoutine);

            }

            yield break;
        }
    }
}
