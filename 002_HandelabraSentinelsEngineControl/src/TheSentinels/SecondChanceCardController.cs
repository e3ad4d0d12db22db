/*
 * Requires the player to restore one of this turn taker's incapacitated character cards, passing 6
 * as the numeric argument.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class SecondChanceCardController : SentinelCardController
	{
		public SecondChanceCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Unlike RestorativeBurst, the choice here has optional set to false and passes 6
			// instead of 3. The criteria still limit it to this turn taker's cards.
			IEnumerator coroutine = SelectAndUnincapacitateHeroCharacter(DecisionMaker, 6, null, optional: false, null, new LinqCardCriteria((Card c) => c.Owner == TurnTaker, "incapacitated Sentinels character"));
			if (this.UseUnityCoroutines)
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
