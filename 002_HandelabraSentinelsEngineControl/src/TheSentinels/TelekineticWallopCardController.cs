/*
 * Lets the player choose an active hero character card, which then deals 1 melee damage through
 * SelectTargetsAndDealDamage. While Play runs, two temporary triggers turn damage from TheIdealist
 * caused by this card into psychic damage increased by 2. The triggers are added before any damage
 * and removed after it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class TelekineticWallopCardController : SentinelCardController
	{
		public TelekineticWallopCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowIfElseSpecialString(() => TheIdealist.IsActive, () => TheIdealist.Title + " is active.", () => TheIdealist.Title + " is not active.");
		}

		public override IEnumerator Play()
		{
			// Both triggers match only damage whose source is TheIdealist and whose card source is
			// this controller, so other damage from TheIdealist is untouched.
			ITrigger tempChangeType = AddChangeDamageTypeTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(TheIdealist) && dd.CardSource.CardController == this, DamageType.Psychic);
			ITrigger tempIncrease = AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(TheIdealist) && dd.CardSource.CardController == this, 2);
			List<Card> storedResults = new List<Card>();
			// For example, choosing TheIdealist makes each hit 3 psychic damage (1 plus 2), while
			// any other hero deals plain 1 melee damage.
			IEnumerator coroutine = SelectActiveHeroCharacterCardToDealDamage(storedResults, 1, DamageType.Melee);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			if (storedResults.FirstOrDefault() != null)
			{
				List<DealDamageAction> storedDD = new List<DealDamageAction>();
				coroutine = SelectTargetsAndDealDamage(storedResults.FirstOrDefault(), 1, DamageType.Melee, 3, false, 0, false, false, false, null, null, storedDD);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			// Removal runs even when no hero was chosen. Without it, the triggers would stay
			// registered and keep altering later damage caused by this card.
			RemoveTrigger(tempChangeType);
			RemoveTrigger(tempIncrease);
			yield break;
		}
	}
}
