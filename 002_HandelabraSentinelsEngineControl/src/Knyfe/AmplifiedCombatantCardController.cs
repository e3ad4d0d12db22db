/*
 * When played, the hero character deals 1 melee and 1 energy damage to each of up to three chosen
 * targets. The selection coroutine is either started through Unity or run to completion at once.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Knyfe
{
	public class AmplifiedCombatantCardController : CardController
	{
		public AmplifiedCombatantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			var dealDamageActionList = new List<DealDamageAction>()
			{
				new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Melee),
				new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Energy)
			};
			// The 0 and 3 passed here bound how many targets are chosen, so choosing none is
			// allowed, and each chosen target receives both damage instances from the list.
			var coroutine = SelectTargetsAndDealMultipleInstancesOfDamage(dealDamageActionList, null, null, new int?(0), new int?(3), false, null);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
