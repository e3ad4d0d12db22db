/*
 * When played, the player picks a target that this hero's character card hits for 4 melee damage,
 * run either as a Unity coroutine or synchronously before the method ends.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class BackFistStrikeCardController : CardController
	{
		public BackFistStrikeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			IEnumerator dealDamage = SelectTargetAndDealDamage(CharacterCard, 4, DamageType.Melee);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamage);
				yield return null;
			}
			yield break;
		}
	}
}
