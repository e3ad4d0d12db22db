/*
 * When played, this card selects a hero that is neither incapacitated nor out of the game and has
 * cards in its deck. It moves the top card of that hero's deck under the villain character card.
 * Then the villain character card deals each hero target 1 psychic damage. The selection hands
 * each chosen hero to a helper that does the move.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
	public class TemporalThiefCardController : CardController
	{
		public TemporalThiefCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			// Select 1 hero deck. Put the top card of that deck under the villain character card.
			IEnumerator coroutine = SelectTurnTakersAndDoAction(DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && ! tt.ToHero().IsIncapacitatedOrOutOfGame && tt.Deck.HasCards, "heroes with cards in their decks"), SelectionType.MoveCardToUnderCard, (TurnTaker tt) => MoveTopCardToUnderResponse(tt), allowAutoDecide: true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			// The villain character card deals each hero target 1 psychic damage.
			coroutine = DealDamage(CharacterCard, (Card c) => c.IsHero, 1, DamageType.Psychic, false, false);
			// The damage step runs even when no hero qualified for the move.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			yield break;
		}

		/// <summary>
		/// The selection criteria admit only heroes whose decks have cards, so the deck has a top
		/// card when this runs from that selection.
		/// </summary>
		private IEnumerator MoveTopCardToUnderResponse(TurnTaker tt)
		{
			IEnumerator coroutine = MoveCard(tt.Deck.TopCard, CharacterCard.UnderLocation, false, false, false, true, true, null, null, null, false, false, false);
			if (UseUnityCoroutines)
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
