/*
 * Environment card that, at the end of its owner's turn, reveals cards from its own deck and puts
 * H trial cards into play, discarding the other revealed cards. A special string shows how many
 * trials remain in that deck. An empty deck produces only a low-priority message instead of a
 * reveal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class UrsheCardController : CardController
    {
        public UrsheCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts only the trials still in the owner's deck, not trials already in play or in
            // the trash.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(base.TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsTrial, "trial"), null);
        }
        // At the end of the Environment Turn: Put {H} trial cards into play, discard the rest.
        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, PlayTrialCardsResponse, TriggerType.PlayCard);
        }
        private IEnumerator PlayTrialCardsResponse(PhaseChangeAction p)
        {
            // Deck emptiness is checked before revealing, so the reveal helper is never called on
            // an empty deck. A deck holding fewer than H trials still goes to the reveal call.
            if (TurnTaker.Deck.Cards.Count() > 0)
            {
                // Reveals until {H} trials are found, playing those and discarding every other
                // revealed card.
                IEnumerator coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, H, new LinqCardCriteria((Card c) => c.IsTrial, "trial"));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                IEnumerator coroutine = SendMessage("There are no cards in the environment deck to reveal.", Priority.Low);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
