/*
 * When played, puts every card in the villain trash for which IsUnderboss holds into play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class PrisonBreakCardController : CardController
    {
        public PrisonBreakCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play()
		{
			// Put the underbosses from the trash into play
			IEnumerator coroutine = PlayCardsFromLocation(base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsUnderboss, "underboss", useCardsSuffix: true), isPutIntoPlay: true);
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
