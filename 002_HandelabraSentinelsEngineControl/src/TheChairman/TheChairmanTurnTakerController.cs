/*
 * Controls the villain turn taker. At game start, every one of its cards matching IsThug is moved
 * to its trash in a single bulk move. IsGameWinnable makes winning depend on how many underbosses
 * remain. A trigger ends the game with an alternate victory once The Operative leaves the game
 * while The Chairman is no longer in play with game text. All engine calls use a CardSource built
 * from CharacterCardController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    public class TheChairmanTurnTakerController : TurnTakerController
    {
        public TheChairmanTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {

        }

		//the game is lost only when The Chairman and The Operative are both removed from the game
		public override void AddTriggers()
		{
			//if The Operative is removed from the game, check if The Chairman is still in the game.
			Trigger<MoveCardAction> operativeRemovedFromTheGame = new Trigger<MoveCardAction>(this.GameController, (MoveCardAction m) => m.CardToMove.Identifier == "TheOperative" && m.Destination.IsOutOfGame, OperativeRemovedFromGame, new TriggerType[] { Model.TriggerType.GameOver, Model.TriggerType.Hidden }, TriggerTiming.After, new CardSource(CharacterCardController));
			// The check matches the card identifier "TheOperative" and a destination that is out
			// of the game. It runs After the move, so the destination is already settled when
			// OperativeRemovedFromGame checks The Chairman.
			this.GameController.AddTrigger(operativeRemovedFromTheGame);
		}

		public override IEnumerator StartGame()
        {
			//Put all Thugs into their trash
			IEnumerator coroutine = PutInTrash((c) => c.IsThug);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			yield break;
        }

        /// <summary>
        /// Looks the card up by identifier among this turn taker's cards and puts it into play
        /// rather than playing it.
        /// </summary>
        protected IEnumerator PutIntoPlay(string identifier)
        {
            Card card = TurnTaker.GetCardByIdentifier(identifier);
            var coroutine = GameController.PlayCard(this, card, isPutIntoPlay: true, cardSource: new CardSource(CharacterCardController));

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// Filters every card this turn taker owns by the given criteria and moves all matches to
        /// its trash in one bulk action.
        /// </summary>
        protected IEnumerator PutInTrash(Func<Card, bool> cardCriteria)
        {
            IEnumerator coroutine = GameController.BulkMoveCards(this, TurnTaker.GetAllCards().Where(cardCriteria), TurnTaker.Trash, cardSource: new CardSource(CharacterCardController));

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

		/// <summary>
		/// While The Chairman is in play and unflipped, the game is winnable only if enough
		/// underbosses are still in the game. Advanced mode needs at least 1, and normal mode needs
		/// at least 3. For example, with 2 underbosses left, the result is false in normal mode and
		/// true in advanced mode. Once The Chairman is flipped or out of play, the result is true.
		/// </summary>
		public override bool IsGameWinnable()
		{
			if(CharacterCard.IsInPlayAndHasGameText && !CharacterCard.IsFlipped)
            {
				// Only cards that are out of the game are excluded, so underbosses in the deck or
				// trash also count.
				var underbosses = GameController.FindCardsWhere((card) => card.DoKeywordsContain("underboss") && !card.Location.IsOutOfGame);
				//in advanced mode, one is sufficient
				if (GameController.Game.IsAdvanced)
				{
					return underbosses.Count() > 0;
                }
				return underbosses.Count() >= 3;
            }
			return true;
		}

		//if The Operative is removed from the game, check if The Chairman is still in the game.
		private IEnumerator OperativeRemovedFromGame(MoveCardAction moveCard)
		{
			// If The Chairman is still in play with game text, the removal alone does not end the
			// game.
			if(!CharacterCard.IsInPlayAndHasGameText)
            {
				IEnumerator coroutine = GameController.GameOver(EndingResult.AlternateVictory, "The Chairman and The Operative have both been defeated!");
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
