using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class SellingOutCardController : GuiseOngoingCardController
	{
		public SellingOutCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		#region overrides

		public override void AddTriggers()
		{
			//At the end of the environment's turn, {Guise} may discard a card and plays up to 3 cards with a keyword in common with the discarded card.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == FindEnvironment().TurnTaker, new Func<PhaseChangeAction, IEnumerator>(DiscardToPlayResponse), new TriggerType[] { TriggerType.DiscardCard, TriggerType.PlayCard }, null);

			// Keeps the triggers of the shared ongoing base in addition to this card's own.
			base.AddTriggers();
		}

		#endregion overrides

		#region custom methods

		/// <summary>
		/// * At the end of the environment's turn, {Guise} may discard a card
		///   and plays up to 3 cards with a keyword in common with the discarded card.
		/// </summary>
		/// <param name="p">PhaseChangeAction.</param>
		private IEnumerator DiscardToPlayResponse(PhaseChangeAction p)
		{
			//discard a card
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			// The discard is optional, so the player may decline and storedResults can stay empty.
			IEnumerator coroutine = SelectAndDiscardCard(DecisionMaker, true, null, storedResults, SelectionType.DiscardCard);
			// Every engine step runs either as a Unity coroutine or is exhausted synchronously;
			// both branches must stay in step so the order of effects matches in either mode.
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Only a completed discard yields keywords to match against; without one the message
			// branch runs instead.
			if (DidDiscardCards(storedResults, 1))
			{
				DiscardCardAction dd = storedResults.First();

				//Play up to 3 cards with a keyword in common with the discarded card
				Card cardToPlay = dd.CardToDiscard;
				//cache the discarded card's keywoards, including any additional keywords
				IEnumerable<string> cardKeywords = cardToPlay.Definition.Keywords.Concat<string>(GameController.GetAdditionalKeywords(cardToPlay));

				// Asks for up to 3 plays with a minimum of 0, so a hand with no matching card
				// simply plays nothing.
				coroutine = SelectAndPlayCardsFromHand(DecisionMaker, 3, false, 0,
					new LinqCardCriteria((Card c) => c.DoKeywordsContain(cardKeywords) || (GameController.GetAdditionalKeywords(c).Intersect(cardKeywords).Count() > 0),
						"with keywords " + cardKeywords.ToCommaList<string>()));
			}
			else
			{
				//Othewise message that no card will be played.
				coroutine = SendMessage(this.TurnTaker.Name + " did not discard a card, so no cards will be played. Not really selling out after all!", Priority.Medium, null, true);
			}

			// Runs whichever coroutine the branch above chose, either the plays or the message.
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			yield break;
		}

		#endregion custom methods
	}
}
