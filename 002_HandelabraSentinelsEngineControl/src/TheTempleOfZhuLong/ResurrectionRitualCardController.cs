/*
 * Keeps a pile of destroyed villain cards under this card and brings them back one at a time. A
 * destroyed villain target that is not a character card, and whose destination can still be
 * changed, is redirected under this card instead of to its trash. At the end of its owner's turn,
 * the bottom card of the pile is played, but only while a card with one of two stored identifiers
 * is in play with game text. Before this card leaves play, every card still under it is moved to
 * its owner's trash.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.TheTempleOfZhuLong
{
    public class ResurrectionRitualCardController : CardController
    {
        /// <summary>
        /// These are compared against Card.Identifier in the end-of-turn condition. The bottom card
        /// is played only if at least one card with either identifier is in play with game text;
        /// otherwise the trigger does not fire.
        /// </summary>
        private string THE_TRUE_FORM_IDENTIFIER = "TheTrueForm";
        private string ZHU_LONG_IDENTIFIER = "ZhuLong";

        public ResurrectionRitualCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Displays how many cards currently sit under this card.
            SpecialStringMaker.ShowNumberOfCardsUnderCard(base.Card);
        }

        public override void AddTriggers()
        {
            // Put destroyed villain non-character targets under this card.
            Func<DestroyCardAction, bool> putUnderThisCardCriteria = (DestroyCardAction destroy) => destroy.WasCardDestroyed && destroy.CardToDestroy.Card.IsTarget && destroy.CardToDestroy.Card.IsVillain && !destroy.CardToDestroy.Card.IsCharacter && destroy.PostDestroyDestinationCanBeChanged;
            // After-timing means WasCardDestroyed is already settled when this runs, while the
            // post-destroy destination can still be replaced by the response.
            AddTrigger<DestroyCardAction>(putUnderThisCardCriteria, new Func<DestroyCardAction, IEnumerator>(PutUnderThisCardResponse), TriggerType.MoveCard, TriggerTiming.After);
            // Villain play: into play from under
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(PutBottomCardUnderThisCardIntoPlayResponse), TriggerType.PlayCard, (PhaseChangeAction p) => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && (c.Identifier == THE_TRUE_FORM_IDENTIFIER || c.Identifier == ZHU_LONG_IDENTIFIER)).FirstOrDefault() != null);
            // If this card leaves play, all remaining cards under this card go to their owner's trash
            AddBeforeLeavesPlayActions(new Func<GameAction, IEnumerator>(PutCardsInTrashResponse));
        }

        private IEnumerator PutUnderThisCardResponse(DestroyCardAction destroyCard)
        {
            // If the destination can no longer be changed by the time the response runs, nothing
            // is logged and the card goes wherever the destroy sends it.
            if (destroyCard.PostDestroyDestinationCanBeChanged)
            {
                IEnumerator message = SendMessage(destroyCard.CardToDestroy.Card.Title + " moves under " + Card.Title + ".", associatedCards: new Card[] { destroyCard.CardToDestroy.Card });
                // Log
                {
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(message);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(message);
                        yield return null;
                    }
                }

                // Only the destination changes; the destroy still stands, so the card counts as
                // destroyed but lands under this card instead of in its trash.
                destroyCard.SetPostDestroyDestination(base.Card.UnderLocation);
            }
            yield return null;
        }

        private IEnumerator PutBottomCardUnderThisCardIntoPlayResponse(PhaseChangeAction phaseChange)
        {
            // BottomCard is null when nothing is under this card, which selects the log message
            // instead of a play.
            Card card = base.Card.UnderLocation.BottomCard;
            IEnumerator coroutine;
            if (card != null)
            {
                // Playing the card takes it out of the pile, so each qualifying end of turn
                // shrinks the pile by one card, working from the bottom.
                coroutine = PlayCard(card, true);
            }
            else
            {
                coroutine = SendMessage("There are no cards under " + base.Card.Title + " to put into play.", Priority.Low);
            }
            // Fulfil one of the above in ^
            {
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

        // Put all cards under this card in trash
        private IEnumerator PutCardsInTrashResponse(GameAction gameAction)
        {
            // The GameAction parameter exists only to match the leaves-play callback; the overload
            // without it does all the work.
            IEnumerator movedCoroutine = PutCardsInTrashResponse();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(movedCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(movedCoroutine);
                yield return null;
            }
        }
        private IEnumerator PutCardsInTrashResponse()
        {
            // Each pass moves the current top card to its own owner's trash, so cards from
            // different decks return to their own trashes. The loop ends once the location is
            // empty.
            while (base.Card.UnderLocation.Cards.Count() > 0)
            {
                Card card = base.Card.UnderLocation.TopCard;
                var moveCoroutine = MoveCard(card, card.Owner.Trash, false, false, false, true, false, null, null, null, false, false, false);
                // Discard top card
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(moveCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(moveCoroutine);
                    yield return null;
                }
            }
        }
    }
}
