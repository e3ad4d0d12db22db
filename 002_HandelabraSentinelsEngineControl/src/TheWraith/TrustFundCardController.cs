/*
 * Plays a card that draws four cards and then has this hero discard two. The draw runs first, so
 * the discards may include the newly drawn cards; each step is either yielded as a coroutine or
 * exhausted in place depending on UseUnityCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class TrustFundCardController : CardController
	{
		public TrustFundCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator Play()
		{
			/*
			 * Draw 4 cards. Discard 2 cards
			 */
			IEnumerator drawEnumerator = DrawCards(HeroTurnTakerController, 4);
			IEnumerator discardEnumerator = SelectAndDiscardCards(HeroTurnTakerController, 2);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(drawEnumerator);
				yield return base.GameController.StartCoroutine(discardEnumerator);
			}
			else
			{
				base.GameController.ExhaustCoroutine(drawEnumerator);
				base.GameController.ExhaustCoroutine(discardEnumerator);
			}
			yield break;
		}
	}
}
