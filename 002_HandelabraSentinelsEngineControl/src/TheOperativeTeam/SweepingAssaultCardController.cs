/*
 * When played, the team's character deals 2 melee damage to the three hero targets with the
 * highest HP.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class SweepingAssaultCardController : CardController
	{
		public SweepingAssaultCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Same call shape as the attack in StudentOfManyMasters, with 2 damage in place of 1.
			IEnumerator coroutine = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 2, DamageType.Melee, false, false, null, 3);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

	}
}
