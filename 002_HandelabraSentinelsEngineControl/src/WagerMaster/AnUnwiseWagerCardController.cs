/*
 * At the end of its owner's turn, this card discards the top card of each hero deck whose hero is
 * neither incapacitated nor out of game. If at least H cards actually moved, it flips itself;
 * otherwise it flips a face-down villain card. A separate trigger checks after every game action
 * for an empty deck belonging to a hero who still has a face-up target character card. When it
 * finds one, it announces the loss and ends the game as an alternate defeat. The _endingGame flag
 * is set first, so the game-over sequence cannot set that trigger off again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.WagerMaster
{
    public class AnUnwiseWagerCardController : WagerCardController
    {
		/// <summary>
		/// Set at the start of GameOverResponse and never cleared, so the after-every-action
		/// trigger fires at most once even though its own message and game-over steps are game
		/// actions too.
		/// </summary>
		private bool _endingGame;
		
        public AnUnwiseWagerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Evaluated each time the counts are shown, so a hero who becomes incapacitated drops
            // out of the displayed deck counts.
            Func<IEnumerable<Location>> locations = () => FindTurnTakersWhere((tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame).Select((tt) => tt.Deck);
            SpecialStringMaker.ShowSpecialString(() => "If any hero deck ever has no cards in it, the heroes lose the game.");
            SpecialStringMaker.ShowNumberOfCardsAtLocations(locations, new LinqCardCriteria());
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardTopCardsResponse, TriggerType.DiscardCard);
            // Because this runs after any action, the loss is caught whether a deck emptied
            // through a discard, a draw or any other move.
            AddTrigger<GameAction>((ga) => !_endingGame && FindEmptyHeroDeck() != null, GameOverResponse, TriggerType.GameOver, TriggerTiming.After);
        }

        private Location FindEmptyHeroDeck()
        {
            // A deck counts only if its owner has at least one unflipped character card that is a
            // target, so an incapacitated hero's empty deck is ignored; null when no deck matches.
            return FindLocationsWhere((Location l) => l.IsHero
                        && l.OwnerTurnTaker.CharacterCards.Any((Card c) => !c.IsFlipped && c.IsTarget)
                        && l.IsDeck
                        && l.Cards.Count() == 0).FirstOrDefault();
        }

        private IEnumerator GameOverResponse(GameAction ga)
        {
			_endingGame = true;
            // Looked up again rather than passed in; the trigger only runs this after the same
            // lookup returned a deck.
            Location emptyHeroDeck = FindEmptyHeroDeck();
            IEnumerator coroutine = SendMessage(emptyHeroDeck.GetFriendlyName() + " is empty, and " + Card.Title + " causes the heroes to lose the game!", Priority.Critical, showCardSource: true);
            // Under Unity the engine schedules the nested coroutine; otherwise ExhaustCoroutine
            // runs it to completion on the spot and null is yielded, a pattern repeated for every
            // step below.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = GameOver(EndingResult.AlternateDefeat, "Shoulda watched those deck counts!");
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

        private IEnumerator DiscardTopCardsResponse(PhaseChangeAction p)
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();
            // Results of every move land in storedResults so the number actually discarded can be
            // counted afterwards.
            IEnumerator coroutine = DiscardTopCards(DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, "active heroes"), (tt) => tt.Deck, 1, null, storedResults, null, 0);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // An empty deck contributes no move, so with H at 4, four discards flip this card,
            // while three discards (one deck empty) flip a face-down villain card instead.
            if (GetNumberOfCardsMoved(storedResults) >= H)
            {
                coroutine = FlipCard(Card);
            }
            else
            {
                coroutine = FlipFaceDownVillainCard();
            }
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
