/*
 * At the end of every turn, a hero with cards in hand may be made to discard. If they do, that
 * hero picks a deck to reveal from, and a one-shot found there is put into play. The two steps are
 * linked by the stored discard action, which supplies the hero's controller. The reveal happens
 * only if a deck was actually selected.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.MMFFCC
{
	public class AllSeeingAlzrabarCardController : CardController
	{
		public AllSeeingAlzrabarCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		
		public override void AddTriggers()
		{
			// The predicate accepts every turn taker, so this runs at the end of every turn, not
			// just the owner's.
			base.AddEndOfTurnTrigger((TurnTaker tt) => true, new Func<PhaseChangeAction, IEnumerator>(DiscardResponse), TriggerType.DiscardCard, null);
		}
		
		private IEnumerator DiscardResponse(PhaseChangeAction phaseChange)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // Eligible heroes must not be incapacitated or out of game and must have cards in
            // hand; the stored discard tells the next step which hero acted.
            IEnumerator coroutine = base.SelectHeroToDiscardCard(base.DecisionMaker, true, true, false, new LinqTurnTakerCriteria((TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame && tt.IsHero && tt.ToHero().HasCardsInHand, "heroes with cards in hand"), null, null, storedResults, null, SelectionType.DiscardCard);
            if (base.UseUnityCoroutines) {
                yield return base.GameController.StartCoroutine(coroutine);
            } else {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
			
			DiscardCardAction discard = storedResults.FirstOrDefault<DiscardCardAction>();
			
			// With no completed discard recorded, for instance when no hero is eligible, the
			// effect ends here.
			if (DidDiscardCards(storedResults) && discard != null) {
				HeroTurnTakerController heroTurnTakerController = discard.HeroTurnTakerController;
				
				List<SelectLocationDecision> storedResultsDeck = new List<SelectLocationDecision>();
				// The location filter places no restriction, so the discarding hero may choose any
				// deck offered.
				coroutine = base.SelectADeck(heroTurnTakerController, SelectionType.RevealCardsFromDeck, (Location l) => true, storedResultsDeck, false);
				if (base.UseUnityCoroutines) {
					yield return base.GameController.StartCoroutine(coroutine);
				} else {
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				
				if (DidSelectDeck(storedResultsDeck)) {
					Location deckFound = storedResultsDeck.First<SelectLocationDecision>().SelectedLocation.Location;
	                // Reveals from the chosen deck looking for one one-shot, puts that match into
	                // play and returns the other revealed cards.
	                coroutine = RevealCards_PutSomeIntoPlay_ReturnNonMatchingCards(deckFound, new LinqCardCriteria((Card c) => c.IsOneShot, "one-shot", false, false), 1, 1, false, true, true, false, RevealedCardDisplay.None, false, null, false,false);
	                if (base.UseUnityCoroutines) {
	                    yield return base.GameController.StartCoroutine(coroutine);
	                } else {
	                    base.GameController.ExhaustCoroutine(coroutine);
	                    yield return null;
	                }
				}
			}
        
            yield break;
        }
		
	}
}
