/*
 * Plays a card that draws, then searches this hero's deck for an equipment card to put into play
 * or into hand, then plays a card from hand; the steps run in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class ImpromptuInventionCardController : CardController
	{
		public ImpromptuInventionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Shows the number of equipment cards left in this hero's deck, which is the pool the
			// search picks from.
			SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment")
                    , null);
		}

		public override IEnumerator Play()
		{
			IEnumerator e = base.DrawCard();
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			// The two destinations let the player choose either the play area or the hand for the
			// found card.
			e = base.SelectCardFromLocationAndMoveIt(HeroTurnTakerController, TurnTaker.Deck, new LinqCardCriteria((Card c) => IsEquipment(c), () => "equipment", true)
				, new MoveCardDestination[] { new MoveCardDestination(TurnTaker.PlayArea), new MoveCardDestination(HeroTurnTaker.Hand) }, true, true, true, false, false);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			e = base.SelectAndPlayCardFromHand(HeroTurnTakerController, true);
			if (base.UseUnityCoroutines)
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
