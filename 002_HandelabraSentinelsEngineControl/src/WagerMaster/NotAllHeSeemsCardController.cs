/*
 * After any game action, this card checks whether its owner's deck is empty; if so, it announces a
 * hero win and ends the game as an alternate victory. It also prevents all damage dealt to its
 * owner's character card, answering each prevented hit by flipping this card. The _endingGame flag
 * stops the win check from firing again on the actions the game-over sequence itself produces.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class NotAllHeSeemsCardController : CardController
    {
		/// <summary>
		/// Set before the first message and never cleared, so the win sequence runs once.
		/// </summary>
		private bool _endingGame;
		
        public NotAllHeSeemsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(() => "If there are no cards in the villain deck, the heroes win the game.");
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, null, () => true);
        }

        public override void AddTriggers()
        {
            // Damage to CharacterCard is prevented outright; flipping this card is the response to
            // each prevention.
            AddPreventDamageTrigger((DealDamageAction dd) => dd.Target == CharacterCard, (DealDamageAction dd) => FlipCard(Card), new TriggerType[] { TriggerType.FlipCard });
            // Checking after every action means the deck emptying through a play, draw, discard or
            // any other move ends the game.
            AddTrigger<GameAction>((ga) => !_endingGame && TurnTaker.Deck.Cards.Count() == 0, WinTheGameResponse, TriggerType.GameOver, TriggerTiming.After);
        }

        private IEnumerator WinTheGameResponse(GameAction ga)
        {
			_endingGame = true;
            IEnumerator coroutine = SendMessage("The villain deck is empty, and " + Card.Title + " causes the heroes to win the game!", Priority.Critical, showCardSource: true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = GameOver(EndingResult.AlternateVictory, "The heroes win!");
            if (UseUnityCoroutines)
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
