/*
 * Environment card that, when played, lets a player pick a hero character card from the box that
 * is not yet in the game. It builds that card under the environment's ownership and plays it next
 * to itself with 10 maximum HP. Before this card leaves play, the built card is moved out of the
 * game and then removed from the engine. If the built card leaves play, the game ends in an
 * environment defeat.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	public class RepresentativeOfEarthCardController : CardController
	{
		public RepresentativeOfEarthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			//Pick a hero character card from the box that is not already in the game.
			Func<string, bool> notInGame = delegate (string s)
			{
				// Any card in the game with the same identifier rules the choice out, so heroes
				// already present are never offered.
				if (FindCardsWhere((Card c) => c.Identifier == s).Count() > 0)
				{
					return false;
				}

				return true;
			};

			List<SelectFromBoxDecision> storedResults = new List<SelectFromBoxDecision>();
			IEnumerator e = SelectFromBox(DecisionMaker, notInGame, SelectionType.HeroCharacterCard, storedResults);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(e);
			}
			else
			{
				GameController.ExhaustCoroutine(e);
				yield return null;
			}

			CardController targetCC = null;
			SelectFromBoxDecision selection = storedResults.FirstOrDefault();
			// With no selection or a missing identifier, targetCC stays null and nothing is placed
			// next to this card.
			if (selection != null && selection.SelectedIdentifier != null && selection.SelectedTurnTakerIdentifier != null)
			{
				TurnTakerController ttc = TurnTakerController;
				DeckDefinition deck = new DeckDefinition(selection.SelectedTurnTakerIdentifier);
				CardDefinition definition = deck.CardDefinitions.Where((CardDefinition c) => c.Identifier == selection.SelectedIdentifier).FirstOrDefault();
				if (definition == null)
				{
					// Promo character cards are matched by promo identifier when no regular
					// definition has that identifier.
					definition = deck.PromoCardDefinitions.Where((CardDefinition c) => c.PromoIdentifier == selection.SelectedIdentifier).FirstOrDefault();
				}
				if (definition != null)
				{
					// The new card belongs to this card's turn taker and is kept off to the side
					// until it is played.
					Card card = new Card(definition, ttc.TurnTaker, 0, false);
					ttc.TurnTaker.OffToTheSide.AddCard(card, false, 0);
					targetCC = CardControllerFactory.CreateInstance(card, ttc, selection.SelectedTurnTakerIdentifier);
					ttc.AddCardController(targetCC);
					List<string> extraInfo = new List<string>();
					extraInfo.Add(selection.SelectedTurnTakerIdentifier);
					extraInfo.Add(selection.SelectedIdentifier);
					// Records both the source deck identifier and the card identifier under this
					// property for the new card.
					GameController.AddCardPropertyJournalEntry(card, "OverrideTurnTaker", extraInfo);
				}
			}

			//That card is put into play next to this card with 10 max HP.
			if (targetCC != null)
			{
				// Maximum HP is set before the play, so the card enters with 10.
				targetCC.Card.SetMaximumHP(10, true);
				e = PlayCard(targetCC.Card, true, null, false, Card.NextToLocation);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(e);
				}
				else
				{
					GameController.ExhaustCoroutine(e);
					yield return null;
				}
			}
		}

		private IEnumerator BackInTheBoxResponse(GameAction ga)
		{
			//When this card leaves play, the card next to it returns to its box.
			Card votingCard = base.Card.NextToLocation.TopCard;
			// Nothing is next to this card, for example when no hero was chosen on play.
			if (votingCard == null)
			{
				yield break;
			}

			TurnTakerController env = TurnTakerController;

			IEnumerator e = MoveCard(votingCard, env.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(e);
			}
			else
			{
				GameController.ExhaustCoroutine(e);
				yield return null;
			}

			// After the move, the controller and the card are dropped from the environment, so
			// nothing of the built card remains.
			env.RemoveCardController(FindCardController(votingCard));
			env.TurnTaker.OutOfGame.RemoveCard(votingCard);
		}

		public override void AddTriggers()
		{
			//Before this card leaves play, remove the card next to it from the game.
			AddBeforeLeavesPlayAction(BackInTheBoxResponse, TriggerType.RemoveFromGame);

			//If the card next to this card leaves play, the game ends in an environment defeat.
			AddTrigger((TargetLeavesPlayAction tlp) => tlp.TargetLeavingPlay == base.Card.NextToLocation.TopCard, (TargetLeavesPlayAction fc) => GameOver(EndingResult.EnvironmentDefeat, "The Earth is sentenced to destruction.", true, null), TriggerType.GameOver, TriggerTiming.After);

			// Base triggers are added after this card's own triggers.
			base.AddTriggers();
		}
	}
}
