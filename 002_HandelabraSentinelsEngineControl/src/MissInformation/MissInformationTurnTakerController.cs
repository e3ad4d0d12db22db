/*
 * At game start, a diversion card is put into play and the villain deck is shuffled, so the
 * character card's front-side end-of-turn step has at least one diversion to count from the first
 * turn on.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
	public class MissInformationTurnTakerController : TurnTakerController
	{
		public MissInformationTurnTakerController(TurnTaker turnTaker, GameController gameController)
		            : base(turnTaker, gameController)
		{
		}

        public override IEnumerator StartGame()
        {
            // The 1 limits this to a single card, chosen from those that meet the diversion
            // criteria.
            IEnumerator coroutine = PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsDiversion, "diversion", true), 1);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
	}
}
