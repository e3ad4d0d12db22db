/*
 * When played, lets this hero pick one equipment card from their own trash and moves it into their
 * own play area. The constructor makes the card show how many equipment cards are in that trash.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class DecommissionedHardwareCardController
		: CardController
	{
		public DecommissionedHardwareCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash, new LinqCardCriteria((c) => IsEquipment(c), "equipment"));
		}
		
		public override IEnumerator Play()
		{
			//Put 1 Equipment card from your trash into play.
			var playE = SelectCardFromLocationAndMoveIt(HeroTurnTakerController, HeroTurnTakerController.TurnTaker.Trash, new LinqCardCriteria((c) => IsEquipment(c), "equipment"), HeroTurnTakerController.TurnTaker.PlayArea, true, true, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(playE);
			}
			else
			{
				GameController.ExhaustCoroutine(playE);
				yield return null;
			}
			
			// The selection has already finished in either branch before the method ends.
			yield break;
		}
	}
}
