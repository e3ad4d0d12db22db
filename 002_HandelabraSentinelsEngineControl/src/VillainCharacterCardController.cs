/*
 * Villain character card behaviour that ends the game in the heroes' favour when the card is
 * destroyed or moved out of the game. After each flip, side triggers are removed and added again
 * so they match the current side. Subclasses call AddDefeatedIfDestroyedTriggers to set up defeat
 * handling, and can change the ending type to alter the victory message.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	/// Base class for all villain character card card controllers.
	/// </summary>
	/// <remarks>
	/// Villain character cards can keep their destination from being changed when destroyed. If they are destroyed or moved out of the game, the heroes win.
	/// </remarks>
	public class VillainCharacterCardController : CharacterCardController
	{
		public VillainCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			RemoveSideTriggers();
			AddSideTriggers();
			yield return null;
		}

		protected IEnumerator CannotBeMovedResponse(DestroyCardAction destroyCard)
		{
			// Locks the post-destroy destination so no later effect can change where the destroyed
			// villain goes.
			destroyCard.PostDestroyDestinationCanBeChanged = false;
			yield return null;
		}

		protected void AddDefeatedIfDestroyedTriggers(bool canBeMoved = false)
		{
			if (!canBeMoved)
			{
				// Added only when canBeMoved is false; it is registered as a side trigger, so a
				// flip replaces it.
				SideTriggers.Add(AddTrigger((DestroyCardAction destroyCard) => destroyCard.CardToDestroy == this, CannotBeMovedResponse, TriggerType.Hidden, TriggerTiming.Before));
			}
			AddDefeatedIfMovedOutOfGameTriggers();
			// DefeatedResponse runs as a before-destroy action, so the game-over step happens as
			// part of destruction.
			AddBeforeDestroyAction(DefeatedResponse);
		}

		protected void AddDefeatedIfMovedOutOfGameTriggers()
		{
			// Moving this card to a location named OutOfGame also leads to defeat, through a
			// GameOver trigger that runs before the move.
			SideTriggers.Add(AddTrigger((MoveCardAction moveCard) => moveCard.CardToMove == Card && moveCard.Destination.Name == LocationName.OutOfGame, (MoveCardAction m) => DefeatedResponse(m), TriggerType.GameOver, TriggerTiming.Before));
		}

		protected IEnumerator DefeatedResponse(GameAction action)
		{
			// The card is moved out of the game directly through the TurnTaker model before the
			// result is announced.
			TurnTaker.MoveCard(Card, TurnTaker.OutOfGame, false, 0, true);
			EndingResult type = GetEndingResultType();
			// Lists the titles of every character card of every hero, joined by ToCommaList.
			string heroesList = (from h in GameController.AllHeroes
			                     from c in h.CharacterCards
			                     select c.Title).ToCommaList();
			string message = heroesList + " all defeated " + Card.Title + "! Congratulations!";
			// A PrematureVictory ending swaps the congratulation message for the "prematurely
			// defeated" one.
			if (type == EndingResult.PrematureVictory)
			{
				message = heroesList + " prematurely defeated " + Card.Title + "! Wow!";
			}
			IEnumerator gameOverE = GameOver(type, message, false, action);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(gameOverE);
			}
			else
			{
				GameController.ExhaustCoroutine(gameOverE);
				yield return null;
			}
		}

		/// <summary>
		/// Overridable; the base returns VillainDestroyedVictory, which keeps the standard "all
		/// defeated" message.
		/// </summary>
		protected virtual EndingResult GetEndingResultType()
		{
			return EndingResult.VillainDestroyedVictory;
		}
	}
}
