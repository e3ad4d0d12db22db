/*
 * Link card placed next to a villain character card. On play it discards the top card of the
 * host's owner's deck. At the start of this card's owner's turn, it lets the player destroy an
 * ongoing card, and only if one is actually destroyed does this card destroy itself as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class NeutralizingResonatorCardController : LinkCardController
    {
        public NeutralizingResonatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // A delegate, so the label text is chosen each time it is shown: "hero character" if
            // this card's own turn taker is a villain, "villain character" otherwise.
            Func<string> label = delegate ()
            {
                return IsVillain(TurnTaker) ? "hero character" : "villain character";
            };
            // Any character card whose owner is a villain qualifies as a host.
            NextToCriteria = new LinqCardCriteria((Card c) => IsVillain(c.Owner) && c.IsCharacter, label);
        }

        public override IEnumerator Play()
        {
            // The discard is skipped entirely when the card has no host.
            if (GetCardThisCardIsNextTo() != null)
            {
                // Uses the host owner's deck, so the discard hits the villain this card sits next
                // to.
                IEnumerator coroutine = DiscardTopCard(GetCardThisCardIsNextTo().Owner.Deck);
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
            yield break;
        }

        public override void AddTriggers()
        {
            // Fires only at the start of the turn of this card's own turn taker.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyToDestroyResponse, TriggerType.DestroyCard);
            base.AddTriggers();
        }
        private IEnumerator DestroyToDestroyResponse(PhaseChangeAction p)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // Results go into storedResults so the check below can tell whether an ongoing card
            // was really destroyed.
            IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true), true, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // If nothing was destroyed, whether declined or not possible, this card stays in play.
            if (DidDestroyCard(storedResults))
            {
                coroutine = DestroyCard(Card, false);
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
            yield break;
        }
    }
}
