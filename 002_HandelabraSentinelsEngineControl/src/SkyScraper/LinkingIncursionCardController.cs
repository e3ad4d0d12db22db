/*
 * One-shot card: base.Play first switches the hero to tiny form, and then cards are revealed from
 * the hero's deck with two link cards as the goal. Two of the revealed links are then placed, each
 * going into play or into hand, and whatever is left in Revealed goes back to the deck. Each step
 * is a coroutine that is either started through Unity or exhausted inline, so every step finishes
 * before the next begins. The reveal, move and cleanup steps all share the TurnTaker.Revealed
 * location.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class LinkingIncursionCardController : SkyScraperOneShotCardController
    {
        public LinkingIncursionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Overwrites the normal-form default set by the base constructor, so base.Play
            // switches to the tiny character card instead.
            SwitchToForm = TinyCharacterCard;
            // Shows how many link cards remain in the deck, which is the pool the reveal below can
            // find.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Deck, new LinqCardCriteria((Card c) => c.IsLink, "link"));
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = base.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Revealed cards land in TurnTaker.Revealed, which the next two steps read from.
            coroutine = RevealCards(TurnTaker.Deck, (Card c) => c.IsLink, 2);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Minimum and maximum are both 2, so two revealed links are chosen, and each goes
            // either to this hero's play area or to the hero's hand.
            coroutine = SelectCardsFromLocationAndMoveThem(DecisionMaker,
                                                      TurnTaker.Revealed,
                                                      2,
                                                      2,
                                                      new LinqCardCriteria((Card c) => c.IsLink, "link"),
                                                      new MoveCardDestination[] { new MoveCardDestination(this.TurnTaker.PlayArea), new MoveCardDestination(this.HeroTurnTaker.Hand) });
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Runs last so that any revealed card not moved above, such as a non-link turned over
            // during the reveal, goes back to the deck rather than staying in Revealed.
            coroutine = CleanupCardsAtLocations(new List<Location>
            {
                TurnTaker.Revealed
            }, TurnTaker.Deck);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
