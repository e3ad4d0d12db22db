/*
 * Turn taker controller that sets up its deck and stops drug cards from reaching its trash. At
 * game start, if the character card controller is SpiteAgentOfGloomCharacterCardController, every
 * drug in the deck is flipped, shuffled and moved into the play area without being played. Then
 * the card with identifier SafeHouse is played and the deck is shuffled. A trigger on the
 * character card controller catches any move of a drug into this turn taker's trash before it
 * happens, cancels the move and plays the drug instead.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    public class SpiteTurnTakerController : TurnTakerController
    {
        public SpiteTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }

        public override IEnumerator StartGame()
        {
            //If Spite is Spite, Agent of Gloom ~ Place each ~drug from the deck in your play area. Shuffle them.
            if(CharacterCardController as SpiteAgentOfGloomCharacterCardController != null)
            {
                List<Card> drugCards = (from c in base.TurnTaker.Deck.Cards
                                   where c.IsDrug
                                   select c).ToList();
                foreach (Card c in drugCards)
                {
                    // Flipping happens before the move, so the drugs arrive in the play area
                    // already flipped.
                    c.SetFlipped(true);
                }
                // The list is shuffled with the game's RNG, so the order the drugs are placed in
                // follows the game's random state.
                drugCards.Shuffle(GameController.Game.RNG);
                
                // playIfMovingToPlayArea is false, so the cards are placed without being played.
                IEnumerator moveCoroutine = GameController.MoveCards(
                    this,
                    drugCards,
                    base.TurnTaker.PlayArea,
                    toBottom: false, isDiscard: false, responsibleTurnTaker: null, showIndividualMessages: false, playIfMovingToPlayArea: false,
                    cardSource: new CardSource(CharacterCardController));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(moveCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(moveCoroutine);
                    yield return null;
                }
            }

            //Put Safe House into play and shuffle the other cards
            Card safeHouse = this.TurnTaker.GetCardByIdentifier("SafeHouse");
            IEnumerator coroutine = base.GameController.PlayCard(this, safeHouse, true, cardSource: new CardSource(CharacterCardController));
            // Creating both coroutines here runs neither. Iterator bodies start only when started
            // or exhausted below, so the play finishes before the shuffle begins.
            IEnumerator shuffleCoroutine = GameController.ShuffleCards(TurnTaker.Deck, new CardSource(CharacterCardController));

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);

                yield return base.GameController.StartCoroutine(shuffleCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(shuffleCoroutine);
                yield return null;
            }
            yield break;
        }

        public override void AddTriggers()
        {                     
            // TriggerTiming.Before lets the response act ahead of the move. The criteria match
            // only moves whose destination is this turn taker's trash, so a drug moving anywhere
            // else is left alone.
            Trigger<MoveCardAction> drugToTrashTrigger = new Trigger<MoveCardAction>(this.GameController, move => move.CardToMove.IsDrug && move.Destination == this.TurnTaker.Trash, PutTheDrugIntoPlayResponse, new TriggerType[] { TriggerType.PlayCard }, TriggerTiming.Before, new CardSource(CharacterCardController));
            this.CharacterCardController.AddTrigger(drugToTrashTrigger);
        }

        private IEnumerator PutTheDrugIntoPlayResponse(MoveCardAction action)
        {
            var cardSource = new CardSource(CharacterCardController);
            // Cancelling comes first so that the move to the trash does not go through. The drug
            // is then played instead of reaching the trash.
            IEnumerator coroutine = GameController.CancelAction(action, true, true, cardSource);
            IEnumerator playCoroutine = GameController.PlayCard(this, action.CardToMove, true, cardSource : cardSource);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(playCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(playCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
