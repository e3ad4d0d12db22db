/*
 * Has DrMedico deal 3 energy damage and Writhe deal 3 infernal damage, each to a target the player
 * selects, for whichever of the two is active. When neither is active, the card only sends a
 * high-priority message saying no damage will be dealt. DrMedico's damage always resolves before
 * Writhe's activity is checked.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class HorrifyingDichotomyCardController : SentinelCardController
	{
		public HorrifyingDichotomyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Both status lines are shown because Play branches on these two characters.
			base.SpecialStringMaker.ShowIfElseSpecialString(() => Writhe.IsActive, () => Writhe.Title + " is active.", () => Writhe.Title + " is not active.");
			base.SpecialStringMaker.ShowIfElseSpecialString(() => DrMedico.IsActive, () => DrMedico.Title + " is active.", () => DrMedico.Title + " is not active.");
		}

		public override IEnumerator Play()
		{
			// Without this branch, a card with both characters inactive would resolve silently;
			// the message explains why nothing happened.
			if (!DrMedico.IsActive && !Writhe.IsActive)
			{
				IEnumerator coroutine = base.SendMessage("Neither " + DrMedico.Title + " nor " + Writhe.Title + " are active, so no damage will be dealt.", Priority.High);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			else
			{
				if (DrMedico.IsActive)
				{
					IEnumerator coroutine = base.SelectTargetAndDealDamage(DrMedico, 3, DamageType.Energy);
					if (this.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
					}
				}
				if (Writhe.IsActive)
				{
					// When only one of the two characters is active, only that character's hit is
					// dealt.
					IEnumerator coroutine = base.SelectTargetAndDealDamage(Writhe, 3, DamageType.Infernal);
					if (this.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
					}
				}
			}
			yield break;
		}
	}
}
