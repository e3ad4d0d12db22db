/*
 * A bounty card placed next to a non-character target that turns the destruction of a bounty
 * target into a return to its owner's deck. Before such a destruction resolves, it is cancelled
 * and the card is moved to the deck. If that card was the one this card sat next to, this card
 * then destroys itself. A second trigger moves this card into an owner's play area when the card
 * it is next to is moved.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.ChronoRanger
{
    public class NoExecutionsCardController : BountyCardController
    {
        public NoExecutionsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            NextToCardCriteria = new LinqCardCriteria((Card c) => !c.IsCharacter && c.IsTarget, "non-character targets");
        }

        public override void AddTriggers()
        {
            // Indestructible cards and character cards are skipped, so they are destroyed
            // normally. Before timing lets the cancel happen ahead of the destruction.
            this.AddTrigger<DestroyCardAction>((DestroyCardAction d) => IsBountyTarget(d.CardToDestroy.Card) && !base.GameController.IsCardIndestructible(d.CardToDestroy.Card) && !d.CardToDestroy.Card.IsCharacter, 
                                               (DestroyCardAction d) => MoveInsteadResponse(d), 
                                               new TriggerType[] { TriggerType.MoveCard, 
                                                                   TriggerType.DestroyCard }, 
                                               TriggerTiming.Before);
            // Uses After timing, so it runs once the move is done and sends this card to the moved
            // card's owner's play area.
            this.AddTrigger<MoveCardAction>((MoveCardAction d) => IsThisCardNextToCard(d.CardToMove), 
                                            (MoveCardAction d) => MoveCard(this.Card, d.CardToMove.Owner.PlayArea), 
                                            TriggerType.MoveCard, 
                                            TriggerTiming.After);
        }

        private IEnumerator MoveInsteadResponse(DestroyCardAction d)
        {
            // Captured before the move, because afterwards this card may no longer be next to that
            // card.
            bool nextTo = false;
            if(IsThisCardNextToCard(d.CardToDestroy.Card))
            {
                nextTo = true;
            }
            // Cancels the destroy so the destruction itself does not happen.
            IEnumerator coroutine = base.CancelAction(d, true, true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Reads Owner.Deck from the cancelled card, so the card goes to its owner's deck.
            coroutine = MoveCard(d.CardToDestroy.Card, d.CardToDestroy.Card.Owner.Deck, true, false, false, true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if(nextTo)
            {
                // Runs only when the cancelled card was this card's own neighbor. A bounty target
                // marked only by a status effect leaves this card in play.
                coroutine = DestroyCard(this.Card);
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
        }
    }
}
