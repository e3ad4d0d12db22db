/*
 * At the start of its own turn, players each put 1 card from hand on top of their own deck. Then
 * this card deals 1 cold damage to the non-villain targets with the highest HP. The same H - 2
 * value is passed to the card-moving step and used as the number of damage targets, and it matches
 * the count in the constructor's shown string.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
	public class UnleashedHurricaneCardController : CardController
	{
		public UnleashedHurricaneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, H - 2);
		}

		public override void AddTriggers()
		{
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PutCardsOnDeckAndDealDamageResponse), new TriggerType[2] {
	TriggerType.PutOnDeck,
	TriggerType.DealDamage});
		}

		private IEnumerator PutCardsOnDeckAndDealDamageResponse(PhaseChangeAction p)
		{
			//"... each player puts 1 card from their hand on their deck."
			IEnumerator coroutine = EachPlayerMovesCards(1, 1, SelectionType.MoveCardOnDeck, new LinqCardCriteria((Card card) => true, "cards in hand"), (HeroTurnTaker htt) => htt.Hand, (HeroTurnTaker htt) => new MoveCardDestination[1] { new MoveCardDestination(htt.Deck) }, H - 2);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			//"Unleashed Hurricane deals the non-villain target with the highest HP 1 cold damage."
			coroutine = DealDamageToHighestHP(this.Card, 1, (Card c) => !c.IsVillain, 1, DamageType.Cold, numberOfTargets: H - 2);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
