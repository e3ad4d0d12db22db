/*
 * At the end of its owner's turn, the top card of a deck is discarded for each villain,
 * environment and still-active hero turn taker. Any hero equipment discarded this way is sent from
 * the trash to its owner's hand. The equipment rescue works through a trigger that exists only
 * while this response discards. It is added before the discards and removed after them.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.DokThorathCapital
{
    public class DefiantLootersCardController : CardController
    {
        public DefiantLootersCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger(tt => tt == base.TurnTaker, p => DiscardCardsExceptEquipmentResponse(p), TriggerType.DiscardCard);
        }

        private IEnumerator DiscardCardsExceptEquipmentResponse(PhaseChangeAction pca)
        {
            List<MoveCardAction> storedResults = new List<MoveCardAction>();

            // Matches only moves caused by this controller that really happened, taking a
            // hero-owned equipment card from a deck to a trash. After the move, the card is
            // returned to a hand.
            ITrigger equipmentTrigger = base.AddTrigger<MoveCardAction>(
                m => m.CardSource.CardController == this &&
                m.WasCardMoved &&
                m.CardToMove.IsHero &&
                m.CardToMove.Owner.IsHero &&
                IsEquipment(m.CardToMove) &&
                m.Origin.IsDeck &&
                m.Destination.IsTrash,
                m => MoveEquipmentResponse(m),
                TriggerType.MoveCard,
                TriggerTiming.After
                );

            // Heroes who are incapacitated or out of the game are skipped. Every other turn taker
            // loses one card from its deck. Equipment is excluded from the showCards predicate,
            // and MoveEquipmentResponse announces those cards instead.
            IEnumerator coroutine = base.DiscardTopCards(DecisionMaker, new LinqTurnTakerCriteria(tt => !tt.IsHero || !tt.ToHero().IsIncapacitatedOrOutOfGame, "villain, heroes, or environment"), (tt => tt.Deck), 1, storedResultsMove: storedResults, showCards: c => !IsEquipment(c), responsibleTurnTaker: TurnTaker);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Removing the trigger after all discards have finished keeps it from reacting to
            // anything outside this response.
            RemoveTrigger(equipmentTrigger);
            yield break;
        }

        private IEnumerator MoveEquipmentResponse(MoveCardAction m)
        {
            // The message names the equipment card and its owner before the card is moved.
            IEnumerator coroutine = SendMessage(Card.Title + " discarded " + m.CardToMove.Title + ", which is an equipment card. Moving it to " + m.CardToMove.Owner.Name + "'s hand.", Priority.Medium, new Card[] { m.CardToMove });

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // The destination is the owning hero's hand, taken from the card's owner rather than
            // from whoever made the decision.
            coroutine = MoveCard(m.CardToMove, m.CardToMove.Owner.ToHero().Hand);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
