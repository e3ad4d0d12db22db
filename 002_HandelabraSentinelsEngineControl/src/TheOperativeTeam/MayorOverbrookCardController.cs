/*
 * At the end of its owner's turn, each hero discards the top card of their deck. When
 * TheWraithCharacter is active, the villain team character with the highest HP also has the top
 * card of its owner's deck played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheOperativeTeam
{
	public class MayorOverbrookCardController : CardController
	{
		public MayorOverbrookCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override void AddTriggers()
		{
			//At the end of this turn, each hero discards the top card of their deck
			AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DiscardCardResponse, TriggerType.DiscardCard);
		}

		/// <summary>
		/// The discard step always runs first; the bonus play only follows it.
		/// </summary>
		private IEnumerator DiscardCardResponse(PhaseChangeAction p)
		{
			LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero);
			Func<TurnTaker, Location> deck = (TurnTaker tt) => tt.Deck;

			// The criteria select every hero turn taker, and the lambda picks each one's deck as
			// the place the single card comes from.
			IEnumerator coroutine = DiscardTopCards(this.DecisionMaker, criteria, deck, 1, null, null, null, null, this.TurnTaker);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// The bonus runs only in games where that hero is active.
			if(IsHeroActiveInThisGame("TheWraithCharacter"))
			{
				List<Card> storedResults = new List<Card>();
				// The result comes back through storedResults. An empty list, when no villain team
				// character target exists, leaves nothing to play.
				coroutine = FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillainTeamCharacter, storedResults);
				if(UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				Card card = storedResults.FirstOrDefault();
				if(card != null)
				{
					// Plays from the deck of whoever owns the chosen character, which need not be
					// this card's owner.
					coroutine = PlayTopCardOfDeck(FindTurnTakerController(card.Owner), false);
					if(UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
		}

	}
}
