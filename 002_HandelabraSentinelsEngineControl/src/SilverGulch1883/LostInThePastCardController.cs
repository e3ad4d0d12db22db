using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class LostInThePastCardController : CardController
	{
		
		public LostInThePastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows both deck and trash counts, since the game-over check depends on the trash not
			// being empty.
			SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new Location[]
			{
				base.TurnTaker.Deck,
				base.TurnTaker.Trash
			}, new LinqCardCriteria((Card c) => true, (Func<string>)null, true, false, null, null), () => true);
		}

		public override IEnumerator Play()
		{
			// When this card enters play, discard the top 2 cards of the environment deck.
			IEnumerator coroutine = this.DiscardTopCards(this.DecisionMaker, base.TurnTaker.Deck, 2, null, null, null);
			if (this.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}

		public override void AddTriggers()
		{
			// At the end of the environment turn, check whether the heroes have lost.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.CheckIfGameOverResponse), TriggerType.GameOver, null);
			// At the start of the environment turn, put the top card of the environment trash on the bottom of the environment deck.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PutTopCardOfEnvironmentTrashOnBottomOfEnvironmentDeckResponse), TriggerType.MoveCard);
		}

		/// <summary>
		/// The game ends when the environment trash is empty at the end of the environment turn.
		/// </summary>
		private IEnumerator CheckIfGameOverResponse(PhaseChangeAction phaseChange)
		{
			// If there are no Cards in the environment trash, the heroes lose.
			if (base.TurnTaker.Trash.Cards.Count<Card>() == 0)
			{
				// The environment deck causes this loss, so it ends the game for the heroes rather
				// than counting as a villain win.
				IEnumerator coroutine = this.GameOver(EndingResult.EnvironmentDefeat, "The heroes have become lost in time.", false, null);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}

		/// <summary>
		/// Runs at the start of the turn, so each turn drains one card from the trash back into the
		/// deck before the end-of-turn check.
		/// </summary>
		private IEnumerator PutTopCardOfEnvironmentTrashOnBottomOfEnvironmentDeckResponse(PhaseChangeAction phaseChange)
		{
			// Move a Card from the top of the Trash Pile under the deck.
			if (base.TurnTaker.Trash.Cards.Count<Card>() > 0)
			{
				IEnumerator coroutine = this.GameController.SendMessageAction(this.Card.Title + " moves the top card of the environment trash to the bottom of the environment deck...", Priority.Medium, this.GetCardSource(null), null, false);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// The card goes to the bottom of the deck rather than the top, so it will not come
				// back at once.
				coroutine = this.MoveCard(this.TurnTaker.Trash.TopCard, this.TurnTaker.Deck, true, false, false, true, false, null, null, null, false, false, false);
				if (this.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
			yield break;
		}
	}
}
