/*
 * Runs two turn-bound effects for a card. At the start of its owner's turn, cards are revealed
 * from its own deck until a non-target card turns up; that card is played and the rest are
 * discarded. At the end of that turn, one hero is picked and either draws three cards or plays a
 * card from hand. This works as upkeep: if no hero is picked, or the picked hero neither draws nor
 * plays, the card destroys itself. Each step records into result lists that are read only after
 * its coroutine has finished.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheTempleOfZhuLong
{
    public class MysteriousCeremoniesCardController : CardController
    {

        public MysteriousCeremoniesCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {

            // The count of 1 stops the reveal at the first card that meets the non-target
            // criteria, so targets revealed before it are discarded rather than played.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, 1, new LinqCardCriteria(c => !c.IsTarget, "not a target"), true), TriggerType.RevealCard);
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DrawOrPlayResponse, TriggerType.PlayCard);
        }

        private IEnumerator DrawOrPlayResponse(PhaseChangeAction phaseChange)
        {
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
            // The selection fills storedResults, which is read only after the coroutine below has
            // fully run.
            IEnumerator coroutine = SelectHeroTurnTaker(null, SelectionType.DrawCard, storedResults, true, false, null, null, null);
            // With Unity coroutines the engine steps the nested coroutine; otherwise it runs to
            // completion at once and a single null is yielded. Every later block in these files
            // follows the same pattern.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (DidSelectTurnTaker(storedResults))
            {
                TurnTaker hero = GetSelectedTurnTaker(storedResults);
                // The selected turn taker is turned back into its controller so that both options
                // act on that hero's hand and deck.
                HeroTurnTakerController selected = FindHeroTurnTakerController(hero.ToHero());
                List<DrawCardAction> drawResults = new List<DrawCardAction>();
                List<PlayCardAction> playResults = new List<PlayCardAction>();
                var functions = new List<Function>();
                // Each option writes to its own result list, so the check below can tell whether
                // anything happened, whichever option was chosen.
                functions.Add(new Function(selected, "Draw 3 cards", SelectionType.DrawCard, () => DrawCards(selected, 3, true, false, drawResults)));
                functions.Add(new Function(selected, "Play a card", SelectionType.PlayCard, () => SelectAndPlayCardFromHand(selected, true, playResults)));
                coroutine = SelectAndPerformFunction(selected, functions);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // If hero didn't draw or play a card, destroy self
                if (!DidDrawCards(drawResults) && !DidPlayCards(playResults))
                {
                    // Choosing "Draw 3 cards" but drawing none counts the same as playing nothing,
                    // so the card is still destroyed.
                    coroutine = DestroyCard(base.Card);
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
            else
            {
                // No hero was selected, so the upkeep is not met and the card destroys itself here
                // as well.
                coroutine = DestroyCard(base.Card);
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
