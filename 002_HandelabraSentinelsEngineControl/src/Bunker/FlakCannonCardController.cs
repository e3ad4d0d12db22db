/*
 * The card's power has the player pick one target, and the hero's character card then deals it 3
 * projectile damage.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class FlakCannonCardController : CardController
	{
		public FlakCannonCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		
		public override IEnumerator UsePower(int i = 0)
		{
			//SELF: TARGET: 3 projectile
			var dealDamageE = SelectTargetAndDealDamage(CharacterCard, 3, DamageType.Projectile);
			// Under Unity the damage coroutine is yielded; otherwise it runs to completion at once
			// and a single null is yielded.
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(dealDamageE);
			}
			else {
				GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}
			
			yield break;
		}
	}
}
