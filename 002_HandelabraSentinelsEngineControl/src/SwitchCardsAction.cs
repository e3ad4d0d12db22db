/*
 * Swaps two cards' places in the game. Each card moves to the other's location, then the cards
 * next to, under and below each card are exchanged. Triggers and play indexes pass to whichever
 * card is now in play, hit points are swapped where the receiving card is a target, and status
 * effect references between the two cards are replaced. Last, the second card takes the first
 * card's flipped state, and the switch is recorded in the journal and the log. The steps run in a
 * fixed order because later steps read locations and state left by earlier ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class SwitchCardsAction : GameAction
    {
        public Card FirstCard { get; private set; }

        public Card SecondCard { get; private set; }

        public bool PlayCardIfMovingToPlayArea { get; private set; }

        public SwitchCardsAction(GameController gameController, Card cardA, Card cardB, bool playCardIfMovingToPlayArea = false)
            : base(gameController)
        {
            FirstCard = cardA;
            SecondCard = cardB;
        }

        public SwitchCardsAction(CardSource cardSource, Card cardA, Card cardB, bool playCardIfMovingToPlayArea = false)
            : this(cardSource.GameController, cardA, cardB, playCardIfMovingToPlayArea)
        {
            CardSource = cardSource;
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Do the move.
            Location firstLocation = FirstCard.Location;
            // Both locations are read before any move. firstLocation is needed because FirstCard
            // no longer sits there after the next line.
            Location secondLocation = SecondCard.Location;
            FirstCard.Owner.MoveCard(FirstCard, SecondCard.Location);
            // The character check runs between the two moves, when FirstCard already sits in
            // SecondCard's place and SecondCard has not yet moved.
            if (SecondCard.Owner == FirstCard.Owner)
            {
                // Should we switch the hero's character
                if (ReferenceEquals(FirstCard.Owner.CharacterCard, FirstCard) && SecondCard.IsCharacter)
                {
                    // we are switching out our hero's character with an alter ego!
                    FirstCard.Owner.SetCharacterCard(SecondCard);
                }
                else if (ReferenceEquals(SecondCard.Owner.CharacterCard, SecondCard) && FirstCard.IsCharacter)
                {
                    // we are switching out our hero's character with an alter ego!
                    SecondCard.Owner.SetCharacterCard(FirstCard);
                }
            }
            SecondCard.Owner.MoveCard(SecondCard, firstLocation);
            // move cards to the place of the card that took their spot
            List<Card> nextToAFirst = FirstCard.NextToLocation.Cards.ToList();
            // Both lists are copied before any move, so cards moved by the first ForEach are not
            // picked up again and sent back by the second.
            List<Card> nextToASecond = SecondCard.NextToLocation.Cards.ToList();
            nextToAFirst.ForEach(c => c.Owner.MoveCard(c, SecondCard.NextToLocation));
            nextToASecond.ForEach(c => c.Owner.MoveCard(c, FirstCard.NextToLocation));

            List<Card> underAFirst = FirstCard.UnderLocation.Cards.ToList();
            List<Card> underASecond = SecondCard.UnderLocation.Cards.ToList();
            underAFirst.ForEach(c => c.Owner.MoveCard(c, SecondCard.UnderLocation));
            underASecond.ForEach(c => c.Owner.MoveCard(c, FirstCard.UnderLocation));

            List<Card> belowAFirst = FirstCard.BelowLocation.Cards.ToList();
            List<Card> belowASecond = SecondCard.BelowLocation.Cards.ToList();
            belowAFirst.ForEach(c => c.Owner.MoveCard(c, SecondCard.BelowLocation));
            belowASecond.ForEach(c => c.Owner.MoveCard(c, FirstCard.BelowLocation));

            // Read after the moves. For a card that left play, the other card takes over its old
            // index below.
            int? firstPlayIndex = FirstCard.PlayIndex;
            int? secondPlayIndex = SecondCard.PlayIndex;

            // Remove the triggers and trigger lists for a card that left play
            if (!FirstCard.IsInPlayAndHasGameText)
            {
                // For example, if FirstCard left play and SecondCard came into play, FirstCard's
                // triggers are removed, SecondCard's triggers are added, and SecondCard takes
                // FirstCard's old index.
                FirstCard.PlayIndex = null;
                base.GameController.FindCardController(FirstCard).RemoveAllTriggersAndRemoveFromLists();
                if (SecondCard.IsInPlayAndHasGameText)
                {
                    base.GameController.FindCardController(SecondCard).AddAllTriggers();
                    SecondCard.PlayIndex = firstPlayIndex;
                }
            }
            if (!SecondCard.IsInPlayAndHasGameText)
            {
                SecondCard.PlayIndex = null;
                base.GameController.FindCardController(SecondCard).RemoveAllTriggersAndRemoveFromLists();
                if (FirstCard.IsInPlayAndHasGameText)
                {
                    base.GameController.FindCardController(FirstCard).AddAllTriggers();
                    FirstCard.PlayIndex = secondPlayIndex;
                }
            }

            // Should we switch hitpoints
            int? FirstCardHP = FirstCard.HitPoints;
            // Both values are read before either is set, so the swap uses the originals: hit
            // points of 5 and 8 become 8 and 5. A card that is not a target keeps its own value.
            int? SecondCardHP = SecondCard.HitPoints;
            if (FirstCardHP.HasValue && SecondCard.IsTarget)
            {
                SecondCard.SetHitPoints(FirstCardHP.Value);
            }
            if (SecondCardHP.HasValue && FirstCard.IsTarget)
            {
                FirstCard.SetHitPoints(SecondCardHP.Value);
            }

            // Replace status effect references between the cards
            GameController.ReplaceStatusEffectReferences(FirstCard, SecondCard);

            string firstCardName = FirstCard.Title;
            string secondCardName = SecondCard.Title;
            // When the titles match, each card gets its first keyword in parentheses so the log
            // line can tell them apart.
            if (firstCardName == secondCardName)
            {
                if (FirstCard.Definition.Keywords.FirstOrDefault() != null)
                {
                    firstCardName += " (" + FirstCard.Definition.Keywords.FirstOrDefault() + ")";
                }
                if (SecondCard.Definition.Keywords.FirstOrDefault() != null)
                {
                    secondCardName += " (" + SecondCard.Definition.Keywords.FirstOrDefault() + ")";
                }
            }

            // Should switch flipped
            SecondCard.SetFlipped(FirstCard.IsFlipped);

            // Send journal message
            Card sourceCard = null;
            if (CardSource != null)
            {
                sourceCard = CardSource.Card;
            }
            // sourceCard stays null when the action has no CardSource.
            GameController.Game.Journal.RecordSwitchCard(sourceCard, FirstCard, SecondCard);

            // log it
            Log.Debug("Switched " + firstCardName + " with " + secondCardName + ".");

            yield return null;
        }
    }
}
