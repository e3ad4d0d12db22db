/*
 * Crocodile form: while it is in play, damage dealt by the hero's character card is increased by
 * 1. Its power deals 2 melee damage from the character card to a chosen target.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class TheDeadlyCrocodileCardController : FormCardController
	{
		public TheDeadlyCrocodileCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController, CROCODILE)
		{

		}

		public override void AddTriggers()
		{
			// Applies to every hit whose source is the character card, including the hit from this
			// card's own power.
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard), 1);
		}

		public override IEnumerator UsePower(int index = 0)
		{
			IEnumerator coroutine = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Melee);

			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
