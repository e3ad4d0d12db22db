/*
 * Gazelle form: unlike the other two form cards, it adds no trigger of its own. Its power restores
 * 3 HP to the hero's character card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class TheNimbleGazelleCardController : FormCardController
	{

		public TheNimbleGazelleCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController, GAZELLE)
		{

		}

		public override IEnumerator UsePower(int index = 0)
		{
			// The HP always goes to this hero's character card; no target is chosen.
			IEnumerator coroutine = GainHP(CharacterCard, 3);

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
