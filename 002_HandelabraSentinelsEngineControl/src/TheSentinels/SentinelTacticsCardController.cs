/*
 * Lets this turn taker use a power right after one of its character cards deals damage, at most
 * once per turn. A per-turn card property records that the response has already fired. The
 * response first announces itself with a message, then offers an optional power selection.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class SentinelTacticsCardController : SentinelCardController
	{
		/// <summary>
		/// Key of the per-turn card property that keeps the trigger to the first qualifying damage
		/// each turn.
		/// </summary>
		private const string FirstTimeDamage = "FirstTimeDamage";

		public SentinelTacticsCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// The trigger runs after the damage resolves. It fires only when damage was actually
			// dealt, the source is one of this turn taker's character cards, and the flag has not
			// been set this turn.
			AddTrigger((DealDamageAction dd) => !base.HasBeenSetToTrueThisTurn(FirstTimeDamage) && dd.DidDealDamage && dd.DamageSource.IsOneOfTheseCards(CharacterCards), UsePowerResponse, TriggerType.UsePower, TriggerTiming.After);
		}

		private IEnumerator UsePowerResponse(DealDamageAction dd)
		{
			// The flag is set before the power is offered, so damage dealt by that power cannot
			// start this response again in the same turn.
			SetCardPropertyToTrueIfRealAction(FirstTimeDamage);
			string text = string.Format("{0} allows {1} to use a power.", Card.Title, TurnTaker.Name);
			// The message coroutine is only created here; it runs below, just before the power
			// selection.
			IEnumerator messageE = base.GameController.SendMessageAction(text, Priority.Medium, GetCardSource());
			// The power may be used during another player's turn.
			IEnumerator coroutine = base.SelectAndUsePower(DecisionMaker, optional: true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(messageE);
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(messageE);
				base.GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
