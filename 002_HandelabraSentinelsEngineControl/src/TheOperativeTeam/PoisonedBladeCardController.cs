/*
 * When played, the team's character hits the highest-HP hero target with two separate damage
 * instances of 2 each, one melee and one toxic.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class PoisonedBladeCardController : CardController
	{
		public PoisonedBladeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// Both actions are built with a null target, and DealMultipleInstancesOfDamageToHighestHP
		/// applies them to the chosen hero. They stay separate instances, so a reduction of 1 would
		/// apply to each, turning 2 + 2 into 1 + 1.
		/// </summary>
		public override IEnumerator Play()
		{
			// 1 target is dealt Melee and Toxic damage, highest HP
			List<DealDamageAction> ddList = new List<DealDamageAction>();

			//Melee
			DealDamageAction ddMelee = new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Melee);
			ddList.Add(ddMelee);
			//toxic
			DealDamageAction ddToxic = new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 2, DamageType.Toxic);
			ddList.Add(ddToxic);

			//deal damage
			IEnumerator coroutine = DealMultipleInstancesOfDamageToHighestHP(ddList, (Card c) => c.IsHero, 1, 1);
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
