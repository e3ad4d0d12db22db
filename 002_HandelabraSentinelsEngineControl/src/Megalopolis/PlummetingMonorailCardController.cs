/*
 * Runs an environment card that, at the start of its own turn, deals 5 melee damage to the two
 * targets with the highest HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	public class PlummetingMonorailCardController : CardController
	{
		public PlummetingMonorailCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows the highest-HP targets on the card. The count of 2 matches the number of
			// targets hit in DealDamageToHighestHP.
			SpecialStringMaker.ShowHighestHP(1, () => 2);
		}

		public override void AddTriggers()
		{
			// At the start of the environment turn, this card deals the 2 targets with the highest hit points 5 melee damage each.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, new TriggerType[] { TriggerType.DealDamage });
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
			// 5 is the damage to each target, and the 2 near the end is how many highest-HP
			// targets are hit.
			IEnumerator e = this.DealDamageToHighestHP(this.Card, 1, null, 5, DamageType.Melee, false, false, null, 2, null, null, false);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			yield break;
		}
	}
}
