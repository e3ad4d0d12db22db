/*
 * Returns a chosen villain's trash to its deck, then hits this hero with psychic damage equal to
 * the number of cards that actually left the trash. Play has the decision maker pick a villain
 * that is neither incapacitated nor out of the game, reads the pick back from the stored list,
 * moves that trash and then deals the damage. The list filled by the move is what sets the damage
 * amount.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class BrainBurnCardController : CardController
    {
        public BrainBurnCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows a card count for each villain trash; the criteria accept every card, so every
            // card there is counted.
            base.SpecialStringMaker.ShowNumberOfCardsAtLocations(() => from ttc in this.FindVillainTurnTakerControllers(true) select ttc.TurnTaker.Trash, new LinqCardCriteria((Card c) => true));
        }

        public override IEnumerator Play()
        {
            // Choose a villain target with cards in its trash...
            List<TurnTakerController> storedResults = new List<TurnTakerController>();

            IEnumerator e = this.FindVillainTurnTakerController(this.DecisionMaker, SelectionType.MoveTrashToDeck, storedResults, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
            // Under Unity the coroutine is handed to the controller to run; otherwise it is run to
            // completion here, so each step ends before the next begins.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }

            TurnTaker villain = this.GetSelectedTurnTaker(storedResults);

            //if no cards available, say so
            if (villain.Trash.Cards.Count() == 0)
            {
                // An empty trash only produces this message; the move below is skipped, cardsMoved
                // stays empty and the damage amount works out to 0.
                e = base.GameController.SendMessageAction(villain.Name + " does not have any cards in their trash to move.", Priority.High, base.GetCardSource(null), null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
                Log.Debug(villain.Name + " does not have any cards in their trash to move.");
            }

            //store the cards to return to the deck
            List<Card> cardsMoved = new List<Card>();

            //...then return its trash to its deck...
            if (villain.Trash.Cards.Count() > 0)
            {
                e = this.BulkMoveCards(villain.Trash.Cards.Reverse(), villain.Deck, true, cardsMoved, false, true, null, false);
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

            // ...then deal this hero X psychic damage, where X is the number of cards moved out of the trash.
            int cardsLeftTrash = cardsMoved.Where((Card card) => !(card.Location == villain.Trash)).Count();

            // X counts only cards in cardsMoved whose location is no longer the villain trash, so
            // a card the move left behind adds nothing; 4 cards moved out gives 4 damage. The
            // character card is both source and target.
            e = this.DealDamage(base.CharacterCard, base.CharacterCard, cardsLeftTrash, DamageType.Psychic, false, false, false, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
