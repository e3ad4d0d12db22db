/*
 * Registers two triggers while the card is in play. Damage dealt by DrMedico is prevented and
 * turned into healing for a hero of the player's choice. At the end of this turn taker's own turn,
 * targets are healed by 1, but only if DrMedico is active at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class HippocraticOathCardController : SentinelCardController
	{
		public HippocraticOathCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => DrMedico.IsActive, () => DrMedico.Title + " is active.", () => DrMedico.Title + " is not active.");
		}

		public override void AddTriggers()
		{
			// The prevented amount becomes the heal amount. For example, if DrMedico would deal 4
			// damage, it is prevented and the player picks a hero card that gains 4 HP.
			base.AddPreventDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(DrMedico), (DealDamageAction dd) => base.SelectAndGainHP(DecisionMaker, dd.Amount, optional: false, (Card c) => c.IsHero, 1), new TriggerType[1] { TriggerType.GainHP });
			// This trigger fires only when the ending turn belongs to this turn taker. DrMedico's
			// state is checked inside the response, not when the trigger is registered.
			AddEndOfTurnTrigger((TurnTaker tt) => TurnTaker == tt, GainHPResponse, TriggerType.GainHP);
		}

		private IEnumerator GainHPResponse(PhaseChangeAction a)
		{
			if (DrMedico.IsActive)
			{
				// The criteria argument is null here, unlike the hero-only criteria in the prevent
				// trigger above.
				IEnumerator coroutine = base.SelectAndGainHP(DecisionMaker, 1, optional: false, null, 3, 0);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			yield break;
		}
	}
}
