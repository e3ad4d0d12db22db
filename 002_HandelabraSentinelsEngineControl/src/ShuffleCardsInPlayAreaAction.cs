/*
 * Reorders the matching cards in one turn taker's play area. It collects the cards in that play
 * area that pass the criteria, shuffles them with the game's RNG, and then assigns play indexes in
 * the new order. The shuffled list is kept in ShuffledCards so it can be read after the action.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ShuffleCardsInPlayAreaAction : GameAction
    {
        public ShuffleCardsInPlayAreaAction(GameController gameController, TurnTakerController whosePlayArea, LinqCardCriteria cardCriteria) : base(gameController)
        {
            WhosePlayArea = whosePlayArea;
            CardCriteria = cardCriteria;
            ShuffledCards = new List<Card>();
        }

        public ShuffleCardsInPlayAreaAction(CardSource cardSource, TurnTakerController whosePlayArea, LinqCardCriteria cardCriteria)
            : this(cardSource.GameController, whosePlayArea, cardCriteria)
        {
            this.CardSource = cardSource;
        }

        public TurnTakerController WhosePlayArea { get; private set; }

        public LinqCardCriteria CardCriteria { get; private set; }

        /// <summary>
        /// Empty until the action succeeds.
        /// </summary>
        public IEnumerable<Card> ShuffledCards { get; private set; }

        protected override IEnumerator DoActionOnSuccess()
        {
            List<Card> cardsToShuffle = this.GameController.FindCardsWhere((Card c) => c.Location == this.WhosePlayArea.TurnTaker.PlayArea && this.CardCriteria.Criteria(c), true).ToList<Card>();
            // Uses the game's RNG, so the result follows the game's random state.
            cardsToShuffle = cardsToShuffle.Shuffle(this.GameController.Game.RNG).ToList<Card>();
            // Put them in the order they were shuffled into (this is the animation order)
            cardsToShuffle.ForEach(c => this.GameController.Game.AssignPlayCardIndex(c));
          
            // Holds the cards in the same order in which their play indexes were assigned.
            this.ShuffledCards = cardsToShuffle;
            Log.Debug(LogName.Game, this.SourceString + " shuffles the " + this.CardCriteria.GetDescription(true, null, null) + " in " + this.WhosePlayArea.Name + "'s play area.");
            yield return null;
        }
    }
}
