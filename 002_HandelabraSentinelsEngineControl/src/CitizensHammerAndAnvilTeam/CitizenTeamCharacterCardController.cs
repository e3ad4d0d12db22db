/*
 * Runs one citizen character card of a team turn taker, whose flip switches it between being a
 * target and not being one. Just before a flip, an unflipped card stops being a target and a
 * flipped card becomes a target again. Side triggers are removed before the flip and added again
 * after it. When the last active citizen goes, either by incapacitation or by being moved out of
 * the game, RemoveCardsFromGame strips the team's triggers, sends cards of other owners tucked
 * under team cards to those owners' trash, removes the team's cards and refreshes the team's turn
 * phases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.Engine.Controller.CitizensHammerAndAnvilTeam
{
	public class CitizenTeamCharacterCardController : VillainTeamCharacterCardController
	{
		public CitizenTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// Runs before the flip, while IsFlipped still shows the side being left, so an unflipped
		/// card is about to stop being a target and a flipped one is about to become one again.
		/// </summary>
		public override IEnumerator BeforeFlipCardImmediateResponse(FlipCardAction flip)
		{
			if (!CardWithoutReplacements.IsFlipped)
			{
				RemoveTargetAction removeTargetAction = new RemoveTargetAction(GameController, CardWithoutReplacements);
				IEnumerator removeTarget = DoAction(removeTargetAction);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(removeTarget);
				}
				else
				{
					GameController.ExhaustCoroutine(removeTarget);
					yield return null;
				}
			}
			else
			{
				// Passes the printed hit points and the card's current HP, falling back to 5 when
				// the card has no HP value.
				MakeTargetAction ta = new MakeTargetAction(GameController, CardWithoutReplacements, CardWithoutReplacements.Definition.HitPoints.Value,
					CardWithoutReplacements.HitPoints.HasValue ? CardWithoutReplacements.HitPoints.Value : 5);
				IEnumerator addTarget = DoAction(ta);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(addTarget);
				}
				else
				{
					GameController.ExhaustCoroutine(addTarget);
					yield return null;
				}
			}
			// Triggers of the side being left are dropped here, and AfterFlipCardImmediateResponse
			// adds the new side's triggers once the flip is done.
			RemoveSideTriggers();
			// Checked only after the target change, so if this was the last citizen target in
			// play, the team now counts as incapacitated.
			if (TurnTakerControllerWithoutReplacements.IsIncapacitatedOrOutOfGame)
			{
				//if all citizens are out of play, remove all cards
				IEnumerator removeCards = RemoveCardsFromGame();
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(removeCards);
				}
				else
				{
					GameController.ExhaustCoroutine(removeCards);
					yield return null;
				}
			}
		}

		public override IEnumerator AfterFlipCardImmediateResponse()
		{
			AddSideTriggers();
			yield return null;
		}

		/// <summary>
		/// Before timing lets the response run while this card is not yet out of the game.
		/// </summary>
		public override void AddTriggers()
		{
			//when this citizen is removed from the game, check whether to remove all cards
			this.AddTrigger((MoveCardAction mc) => mc.CardToMove == Card && mc.Destination.IsOutOfGame, OnRemovedFromGameResponse, TriggerType.RemoveFromGame, TriggerTiming.Before);

			base.AddTriggers();
		}

		private IEnumerator OnRemovedFromGameResponse(MoveCardAction mc)
		{
			// The move has not happened yet, so this card is still counted. A count of 1 means it
			// is the only active citizen, while 2 or more removes nothing.
			if (CharacterCards.Where((Card c) => !c.IsIncapacitatedOrOutOfGame).Count() == 1)//if this is the last citizen left, remove all cards
			{
				IEnumerator removeCards = RemoveCardsFromGame();
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(removeCards);
				}
				else
				{
					GameController.ExhaustCoroutine(removeCards);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Removes each trigger sourced from this team, except status effects and out-of-play
		/// triggers. Triggers from team cards still in play and not under a card are kept, unless
		/// they come from this card.
		/// </summary>
		private IEnumerator RemoveCardsFromGame()
		{
			//remove all triggers associated with this character turn taker, except statuses
			GameController.RemoveTriggers(t => t.CardSource != null && t.CardSource.CardController.TurnTakerControllerWithoutReplacements == TurnTakerControllerWithoutReplacements 
			&& !t.IsStatusEffect 
			&& !t.IsOutOfPlayTrigger 
			&& t.CardSource != null && (t.CardSource.CardController == this || !t.CardSource.Card.IsInPlayAndNotUnderCard), false);

			// The true flag is passed to GetAllCards. Foreign cards found under team cards are
			// copied into a separate list first, so moving them does not change an UnderLocation
			// while it is being read.
			IEnumerable<Card> cards = TurnTakerControllerWithoutReplacements.TurnTaker.GetAllCards(true);
			List<Card> cardsUnder = new List<Card>();
			foreach (Card c in cards)
			{
				cardsUnder.AddRange(c.UnderLocation.Cards.Where((Card co) => co.Owner != TurnTakerControllerWithoutReplacements.TurnTaker));
			}
			foreach (Card c in cardsUnder)
			{
				//move each card of another owner lying under these cards to its owner's trash
				IEnumerator trash = MoveCard(c, c.Owner.Trash, false, false, true, true, false);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(trash);
				}
				else
				{
					GameController.ExhaustCoroutine(trash);
					yield return null;
				}
			}

			// Foreign cards go home first so that none leaves the game with the team's cards. Turn
			// phases are updated only after the team's cards are gone, with true passed.
			IEnumerator coroutine = RemoveCardsFromGame(cards);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			//update the turn phases
			IEnumerator updateTurnPhases = GameController.UpdateTurnPhasesForTurnTaker(TurnTakerControllerWithoutReplacements, true);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(updateTurnPhases);
			}
			else
			{
				GameController.ExhaustCoroutine(updateTurnPhases);
				yield return null;
			}
		}

	}
}
