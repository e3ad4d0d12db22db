/*
 * If DrMedico is active, lets the player optionally bring back one of this turn taker's
 * incapacitated character cards. It then lets the decision maker restore 1 HP to a hero card. The
 * revival, when it happens, always comes before the heal.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class RestorativeBurstCardController : SentinelCardController
	{
		public RestorativeBurstCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => DrMedico.IsActive, () => DrMedico.Title + " is active.", () => DrMedico.Title + " is not active.");
		}

		public override IEnumerator Play()
		{
			if (DrMedico.IsActive)
			{
				// The criteria limit the choice to cards owned by this turn taker, and 3 is passed
				// as the numeric argument. The call is optional, so the player may skip it.
				IEnumerator coroutine = SelectAndUnincapacitateHeroCharacter(DecisionMaker, 3, null, optional: true, null, new LinqCardCriteria((Card c) => c.Owner == TurnTaker, "incapacitated Sentinels character"));
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			// A separate variable is used because the earlier one is scoped inside the if. The
			// heal runs whether or not DrMedico was active.
			IEnumerator gainHPCoroutine = GainHP(DecisionMaker, (Card c) => c.IsHero, 1);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(gainHPCoroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(gainHPCoroutine);
			}
			yield break;
		}
	}
}
