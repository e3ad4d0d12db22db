/*
 * Intercepts the first hero-caused discard each turn and keeps that card under this card. The
 * stored cards are then spent to cancel damage aimed at the villain character or this card. A
 * per-turn card property gates both discard triggers, so only one theft happens per turn, whether
 * the discard arrives as a single move or a bulk move. Before this card leaves play, its stored
 * cards go back to their owners' trash.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class ChiquitoCardController : CardController
    {
        /// <summary>
        /// Property key shared by both discard triggers; once it is set true for the turn, both
        /// stop firing.
        /// </summary>
        private const string FirstDiscardThisTurn = "FirstDiscardThisTurn";

        public ChiquitoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Shows how many cards sit under this card, which is the pool spent on damage
            // prevention.
            SpecialStringMaker.ShowNumberOfCardsUnderCard(this.Card);
        }
        public override void AddTriggers()
        {
            // Single and bulk discards are caught separately. Both require a hero as the
            // responsible turn taker and run before the move, while its destination can still be
            // changed.
            this.AddTrigger<MoveCardAction>((MoveCardAction mc) => !this.HasBeenSetToTrueThisTurn(FirstDiscardThisTurn) && mc.IsDiscard && mc.ResponsibleTurnTaker.IsHero, FirstDiscardMoveResponse, TriggerType.MoveCard, TriggerTiming.Before);
            this.AddTrigger<BulkMoveCardsAction>((BulkMoveCardsAction bmc) => !this.HasBeenSetToTrueThisTurn(FirstDiscardThisTurn) && bmc.IsDiscard && bmc.ResponsibleTurnTaker.IsHero, FirstDiscardBulkMoveResponse, TriggerType.MoveCard, TriggerTiming.Before);
            // Any positive damage to the character card or this card goes to the helper that
            // trashes an under card to prevent it. Once nothing is underneath, damage lands
            // normally.
            AddTrigger<DealDamageAction>((DealDamageAction dd) => (dd.Target == CharacterCard || dd.Target == Card) && dd.Amount > 0 && this.Card.UnderLocation.Cards.Count()>0,
                    (DealDamageAction dd) => this.MoveUnderCardToTrashToPreventDamage(this.Card, dd), new TriggerType[]
                    {  TriggerType.WouldBeDealtDamage, TriggerType.CancelAction, TriggerType.MoveCard }, TriggerTiming.Before);

            // Hooked before leaving play, while the stored cards are still under this card.
            this.AddBeforeLeavesPlayAction((GameAction dc) => ReturnCardsToOwnersTrashResponse(), TriggerType.MoveCard);

        }




        private IEnumerator ReturnCardsToOwnersTrashResponse()
        {
            // Takes the current top card each pass and sends it to its own owner's trash, so the
            // pile drains one card at a time until empty.
            while (this.Card.UnderLocation.Cards.Count() > 0)
            {
                var card = this.Card.UnderLocation.TopCard;
                var moveE = MoveCard(card, card.Owner.Trash, false, false, false, true, false, null, null, null, false, false, false);
                if (this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(moveE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
        }

        private IEnumerator FirstDiscardMoveResponse(MoveCardAction mc)
        {

            // The flag is set only for a real action, so a previewed discard does not use up this
            // turn's theft.
            this.SetCardPropertyToTrueIfRealAction(FirstDiscardThisTurn);
            // Redirects the pending move itself, so the discarded card lands under this card
            // instead of in the trash.
            mc.SetDestination(Card.UnderLocation);
            var mess = SendMessage(this.Card.Title + " stole the first discarded card!", Priority.Medium);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(mess);
            }
            else
            {
                this.GameController.ExhaustCoroutine(mess);
                yield return null;
            }
        }

        private IEnumerator FirstDiscardBulkMoveResponse(BulkMoveCardsAction bmc)
        {
            // Marks the theft before looking for a hero-owned card, so the turn's chance is spent
            // even when nothing is taken.
            this.SetCardPropertyToTrueIfRealAction(FirstDiscardThisTurn);
            var heroDiscardCards = from c in bmc.CardsToMove where c.Location.OwnerTurnTaker.IsHero select c;
            // Takes the last hero-owned card in the move; if none match, nothing is stolen.
            var cardToSteal = heroDiscardCards.LastOrDefault();
            if (cardToSteal == null)
            {
                yield break;
            }
            var stolenCards = new List<Card>();
            stolenCards.Add(cardToSteal);
            // The stolen card is pulled out of the bulk move first, then moved under this card
            // separately after the message.
            bmc.RemoveCardsFromMove(stolenCards);
            var mess = this.SendMessage(this.Card.Title + " stole the first discarded card!", Priority.Medium);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(mess);
            }
            else
            {
                this.GameController.ExhaustCoroutine(mess);
                yield return null;
            }
            var move = this.MoveCard(cardToSteal, Card.UnderLocation);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(move);
            }
            else
            {
                this.GameController.ExhaustCoroutine(move);
                yield return null;
            }

        }



    }
}
