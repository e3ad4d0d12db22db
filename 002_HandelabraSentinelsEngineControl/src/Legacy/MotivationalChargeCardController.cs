/*
 * Runs a power in two fixed steps: the player picks a target for 2 melee damage from this hero's
 * character card, then hero cards matching the predicate regain 1 HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class MotivationalChargeCardController : CardController
	{
        public MotivationalChargeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator UsePower(int index = 0)
		{
			IEnumerator dealDamageE = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Melee);
			IEnumerator gainHPE = GainHP(DecisionMaker, (Card card) => card.IsHero, 1);

			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamageE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamageE);
				yield return null;
			}

			// The heal starts only after the damage coroutine has finished, so it sees HP as it
			// stands after the damage.
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(gainHPE);
			}
			else
			{
				base.GameController.ExhaustCoroutine(gainHPE);
				yield return null;
			}
			yield break;
		}
	}
}
