/*
 * On play, destroys a chosen non-character card owned by another hero, may then destroy an ongoing
 * or environment card, and finally adds 3 tokens to the Unlucky pool. These three steps run one
 * after another through the usual UseUnityCoroutines branch. The constructor adds nothing to the
 * card display.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
	public class WhoopsSorryCardController : SetbackCardController
	{
		public WhoopsSorryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Destroy a non-character card belonging to another hero.
			IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => !c.IsCharacter && c.Owner.IsHero && c.Owner != TurnTaker, "non-character cards belonging to other heroes", false));
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// You may destroy an ongoing or environment card.
			coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing || c.IsEnvironment, "ongoing or environment", true), true);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Add 3 tokens to the Unlucky Pool.
			coroutine = AddOrRemoveTokens(this.UnluckyPool, 3, false);
			if (this.UseUnityCoroutines)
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
