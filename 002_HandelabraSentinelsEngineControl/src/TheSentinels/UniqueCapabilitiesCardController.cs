/*
 * Runs three steps in a fixed order. It first searches for one signature card, then offers the
 * decision maker's hero an optional draw, then offers an optional play from hand.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class UniqueCapabilitiesCardController : SentinelCardController
	{
		public UniqueCapabilitiesCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// Shows how many signature cards are left in this turn taker's deck, so the player can
			// see what the search could find.
			base.SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsSignature, "signature", useCardsSuffix: true));
		}

		public override IEnumerator Play()
		{
			// The two 1 arguments set the counts, and the criteria accept only cards whose
			// IsSignature is true.
			IEnumerator coroutine = SearchForCards(DecisionMaker, true, false, 1, 1, new LinqCardCriteria((Card c) => c.IsSignature, "signature"), true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// The draw goes to the decision maker's hero turn taker and may be declined.
			coroutine = DrawCard(DecisionMaker.HeroTurnTaker, optional: true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// The play comes after both the search and the draw, so any card now in hand,
			// including a freshly drawn one, can be chosen.
			coroutine = SelectAndPlayCardFromHand(DecisionMaker, optional: true);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
		}
	}
}
