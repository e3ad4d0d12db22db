/*
 * The card's power restores 2 HP to this hero's character card. The gain runs through the same
 * Unity-or-synchronous coroutine split as the other cards here.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class MaintenanceUnitCardController : CardController
	{
		public MaintenanceUnitCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		
		public override IEnumerator UsePower(int i = 0)
		{
			//SELF: 2HP
			var gainHPEnumerator = GainHP(CharacterCard, 2);
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(gainHPEnumerator);
			}
			else {
				GameController.ExhaustCoroutine(gainHPEnumerator);
				yield return null;
			}
			
			yield break;
		}
	}
}
