/*
 * Keeps the title cards moving while this card is in play. The top title card is played at the
 * start of its owner's turn, and also after any target is destroyed while the title deck still has
 * cards. A title headed to any trash is sent into the title deck instead, and that deck is then
 * shuffled. When a card with titles beneath it leaves play, or a hero character card flips into a
 * non-target, those titles go back to the title play area.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class BloodswornColosseumCardController : BloodswornCardController
    {
        public BloodswornColosseumCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Goes with the AskIfCardIsIndestructible override below, which protects this card and
            // CrowdsFavor.
            AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger(tt => tt == this.TurnTaker, p => PlayTopCardOfLocation(null, TitleDeck), TriggerType.PlayCard);
            AddTrigger((DestroyCardAction d) => d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed && TitleDeck.HasCards, p => PlayTopCardOfLocation(null, TitleDeck), TriggerType.PlayCard, TriggerTiming.After);
            Func<MoveCardAction, bool> criteria = (MoveCardAction m) => m.CardToMove.IsTitle && m.Destination.IsTrash;
            // This runs before the move, so the destination can still be changed; after the move
            // the card would already be in the trash.
            AddTrigger<MoveCardAction>(criteria, this.ShuffleIntoTitleDeckResponse, TriggerType.MoveCard, TriggerTiming.Before);

            // A defined HitPoints value limits this to cards printed as targets. The destination
            // test passes for any place other than a plain play position, including beneath
            // another card.
            Func<MoveCardAction, bool> cd = (MoveCardAction m) =>
            {
                return m.WasCardMoved
                    && m.CardToMove.Definition.HitPoints != null
                    && !m.Destination.IsInPlayAndNotUnderCard
                    && m.CardToMove.BelowLocation.Cards.Any(c => c.IsTitle);
            };

            this.AddTrigger<MoveCardAction>(
                cd,
                m => MoveTitleCardsBackResponse(m.CardToMove), 
                TriggerType.MoveCard,
                TriggerTiming.After
                );

            Func<FlipCardAction, bool> @do = (FlipCardAction f) =>
            {
                return f.CardToFlip.Card.IsHeroCharacterCard
                    && !f.CardToFlip.Card.IsTarget
                    && f.CardToFlip.Card.BelowLocation.Cards.Any(c => c.IsTitle);
            };

            this.AddTrigger<FlipCardAction>(
                @do,
                f => MoveTitleCardsBackResponse(f.CardToFlip.Card),
                TriggerType.MoveCard,
                TriggerTiming.After
            );
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            if (card == this.Card || card == this.CrowdsFavor)
                return true;
            return false;
        }

        IEnumerator ShuffleIntoTitleDeckResponse(MoveCardAction m)
        {
            m.Destination = TitleDeck;
            m.ShuffleDestinationAfterMove = true;
            yield return null;
        }

        IEnumerator MoveTitleCardsBackResponse(Card cardWithTitles)
        {
            List<Card> titles = cardWithTitles.BelowLocation.Cards.Where(c => c.IsTitle).ToList();
            IEnumerator coroutine = this.BulkMoveCards(titles, this.TitleDeckPlayArea);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // After the move, each title's triggers are reset. TitleCardController.AddTriggers
            // picks its triggers by whether the card lies below another card, so the reset lets a
            // returned title wait to be granted again.
            foreach (Card item in titles)
            {
                base.FindCardController(item).ResetTriggers(true);
            }
            yield break;
        }
    }
}
