using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.TheFinalWasteland;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	/// <summary>
	/// Targets destroyed by environment damage are removed from the game instead, and the heroes
	/// lose once the game can no longer be won.
	/// </summary>
	public class UnforgivingWastelandCardController : CardController
	{
		public UnforgivingWastelandCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			//Create a special string for all the cards that have been removed from the game by this
			Func<string> makeString = delegate()
			{
				//look for entries where this removed something from the game
				var entries = from e in base.Journal.MoveCardEntries()
							  where e.ToLocation.Name == LocationName.OutOfGame && e.CardSource == base.Card
							  select e;
				// Shows only the cards this card itself moved out of the game, taken from the
				// journal.
				string whatWasRemoved = (from e in entries
										 select e.Card.Title).ToCommaList(true, false, null, null);
				//List any cards it's removed
				return "Removed from play: " + whatWasRemoved + ".";
			};
			//We should display that if any cards have been removed
			base.SpecialStringMaker.ShowSpecialString(makeString, () => true, null).Condition = delegate()
			{
				var entries = from e in base.Journal.MoveCardEntries()
							  where e.ToLocation.Name == LocationName.OutOfGame && e.CardSource == base.Card
							  select e;
				// The string appears only after at least one removal.
				return entries.Count() > 0;
			};
		}
		public override void AddTriggers()
		{
			// Fires only on a target whose destroy comes from damage dealt by an environment
			// source.
			Func<DestroyCardAction, bool> actionCriteria = delegate(DestroyCardAction d)
			{
				//They're a target
				//und this action was caused by damage from the environment
				return d.CardToDestroy.Card.IsTarget && d.ActionSource is DealDamageAction && ((d.ActionSource as DealDamageAction).DamageSource.IsEnvironment);
			};
			// Runs before the destroy, so cancelling it stops the card from reaching the trash.
			base.AddTrigger<DestroyCardAction>(actionCriteria, new Func<DestroyCardAction, IEnumerator>(this.RemoveFromGameResponse), new TriggerType[]
			{
				//Trigger their reaction before their destroy card trigger
				TriggerType.FirstTrigger,
				//Remove this card from the game instead.
				TriggerType.RemoveFromGame
			}, TriggerTiming.Before);
			//at the end of any game action (but not messages)
			//if at any point during the start, during or end phase of a turn, that game can no longer be won,
			//defeat the heroes
			base.AddTrigger<GameAction>((GameAction a) => ! (a is MessageAction) && !base.GameController.IsGameWinnable(), new Func<GameAction, IEnumerator>(this.UnwinnableGameOver), TriggerType.Hidden, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null);
		}

		/// <summary>
		/// The message is sent before the game ends, so it shows while the game is still running.
		/// </summary>
		private IEnumerator UnwinnableGameOver(GameAction a)
		{
			//and send a message to summarise the situation
			IEnumerator message = base.SendMessage("Victory is now impossible for the heroes, as the Unforgiving Wasteland closes in...", Priority.Critical, null, false);
			//then end the game (as defeat, by the cards)
			IEnumerator e = base.GameOver(EndingResult.EnvironmentDefeat, "The heroes are doomed in the Final Wasteland.", false, null);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(message);
				yield return this.GameController.StartCoroutine(e);
			}
			else
			{
				this.GameController.ExhaustCoroutine(message);
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Cancels the destroy and moves the card out of the game. If the card cannot be destroyed,
		/// the decision maker chooses, and no answer means the card is removed.
		/// </summary>
		private IEnumerator RemoveFromGameResponse(DestroyCardAction d)
		{
			bool moveable = d.CardToDestroy.CanBeMovedOutOfGame;
			// A card that cannot be destroyed also cannot be moved out of the game unless the
			// player says yes.
			bool destroyable = d.CardToDestroy.CanBeDestroyed;
			//if this card *can* be removed, it is currently.
			if (moveable)
			{
				bool shouldMove = true;
				//but if it's immune to destroy, check whether we wish to move it
				if (!destroyable)
				{
					//Ask the decision maker
					//if no result, will proceed with removal.
					List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
					IEnumerator yesNo = base.MakeYesNoCardDecision(this.DecisionMaker, SelectionType.RemoveCardFromGame, d.CardToDestroy.Card, d, storedResults, null);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(yesNo);
					}
					else
					{
						base.GameController.ExhaustCoroutine(yesNo);
					}
					//store the result
					YesNoCardDecision decision = (storedResults != null) ? storedResults.FirstOrDefault<YesNoCardDecision>() : null;
					//if there is one, and nonnull
					if (decision != null)
					{
						// A null Answer leaves shouldMove true, so the card is still removed.
						if (decision.Answer != null)
						{
							shouldMove = decision.Answer.Value;
						}
					}
				}
				//Should we actually move them? 
				if (shouldMove)
				{
					//Cancel the destroy card
					IEnumerator cancel = this.CancelAction(d, false, true);
					// Uses the owner's OutOfGame, so the card leaves its own turn taker's play
					// area.
					IEnumerator removeCard = base.MoveCard(d.CardToDestroy.Card, d.CardToDestroy.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);
					IEnumerator message = base.SendMessage(base.Card.Title + " removes " + d.CardToDestroy.Card.Title + " from the game!", Priority.Medium, new Card[]
					{
						d.CardToDestroy.Card
					}, true);
					if (base.UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(cancel);
						yield return this.GameController.StartCoroutine(removeCard);
						yield return this.GameController.StartCoroutine(message);
					}
					else
					{
						this.GameController.ExhaustCoroutine(cancel);
						this.GameController.ExhaustCoroutine(removeCard);
						this.GameController.ExhaustCoroutine(message);
						yield return null;
					}
					// Once every real character card of a hero or villain team is out of the game,
					// the rest of that turn taker's cards are removed as well.
					if ((d.CardToDestroy.Card.IsHeroCharacterCard || d.CardToDestroy.Card.IsVillainTeam) && d.CardToDestroy.Card.Owner.CharacterCards.Where((Card c) => c.IsRealCard).All((Card c) => c.IsOutOfGame))
					{
						//no hero or villain team (and not the environment) character, or obligatory deck cards left 
						IEnumerator e = base.RemoveAllCardsFromGame(base.FindTurnTakerController(d.CardToDestroy.TurnTaker), this.TurnTakerController, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(e);
						}
						else
						{
							base.GameController.ExhaustCoroutine(e);
							yield return null;
						}
					}
				}
			}
			//Otherwise, there's nothing we can do, as it's immune to destroy but can't be removed either.
			yield break;
		}
	}
}
