/*
 * Plays a card that first lets this hero destroy one ongoing or environment card and then draws a
 * card. Both steps are set up together but run in order, either yielded as coroutines or exhausted
 * in place depending on UseUnityCoroutines, so the draw comes after the destroy.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class GrapplingHookCardController : CardController
	{
		public GrapplingHookCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play()
		{
			IEnumerator destroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing || c.IsEnvironment, "ongoing or environment"));
			IEnumerator drawCard = base.DrawCard((HeroTurnTaker)null, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(destroy);
				yield return base.GameController.StartCoroutine(drawCard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(destroy);
				base.GameController.ExhaustCoroutine(drawCard);
			}
			yield break;
		}
	}
}
