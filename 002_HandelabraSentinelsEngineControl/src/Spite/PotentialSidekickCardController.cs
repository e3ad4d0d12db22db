/*
 * Adds two start-of-turn triggers on top of the VictimCardController triggers. At the start of a
 * hero's turn, an active hero with at least 3 cards in hand may discard 3 to move this card under
 * Safe House. A hero with fewer cards only gets a message. At the start of Spite's turn, every
 * player draws 2 cards, preceded by a message naming the hero when exactly one active hero
 * remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
	public class PotentialSidekickCardController : VictimCardController
	{
		public PotentialSidekickCardController (Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, true)
		{
		}

		/// <summary>
		/// Playing the card does nothing by itself; all of its effects come from the triggers.
		/// </summary>
		public override IEnumerator Play()
		{
			yield return null;
		}

        public override void AddTriggers()
		{
            // Calling the base first keeps the victim triggers. The hero trigger skips
            // incapacitated or out-of-game heroes through its extra criteria.
            base.AddTriggers();
            // At the start of a hero's turn, that hero may discard 3 cards to put Potential Sidekick under Safe House.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, DiscardToSaveVictimResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.MoveCard }, (PhaseChangeAction p) => !p.ToPhase.TurnTaker.ToHero().IsIncapacitatedOrOutOfGame);
            //At the start of Spite's turn, each player draws 2 cards.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EachPlayerDraws2CardsResponse, TriggerType.DrawCard);
        }

        /// <summary>
        /// The hero whose turn is starting comes from the phase being entered.
        /// </summary>
        private IEnumerator DiscardToSaveVictimResponse(PhaseChangeAction phaseChange)
        {
            TurnTaker hero = phaseChange.ToPhase.TurnTaker;
            if (hero.IsHero)
            {
                // Hand size is checked before any selection. A hero with 0, 1 or 2 cards gets the
                // message in the else branch and cannot start a partial discard.
                HeroTurnTakerController httc = GameController.FindHeroTurnTakerController(hero.ToHero());
                //If the player cannot discard 3 cards, send a message and do nothing.
                if(httc.NumberOfCardsInHand >= 3)
                {
                    //Discard cards
                    List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
                    // The true argument lets the player decline. Each discard is recorded in
                    // storedResults so the count can be checked afterwards.
                    IEnumerator routine = SelectAndDiscardCards(httc, 3, true, null, storedResults, selectionType: SelectionType.DiscardCard);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(routine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(routine);
                        yield return null;
                    }
                    //Check to see if three cards were discarded.
                    if (DidDiscardCards(storedResults, 3))
                    {
                        //move this card under safe house
                        routine = PutThisCardUnderSafeHouse();
                        // This runs only when the stored results show 3 discards. Declining, or
                        // stopping after fewer, leaves the card in play.
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                    }
                }
                else
                {
                    // The yield break that follows ends the response after the message.
                    IEnumerator routine = SendMessage(httc.Name + " does not have enough cards in hand to discard for " + Card.Title + ".", Priority.Low);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(routine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(routine);
                        yield return null;
                    }
                    yield break;
                }
            } 
        }

        /// <summary>
        /// At the start of Spite's turn, every player draws 2 cards.
        /// </summary>
        private IEnumerator EachPlayerDraws2CardsResponse(PhaseChangeAction action)
        {
            //Send a pseudo-dynamic message if there is one hero in the game
            IEnumerable<HeroTurnTakerController> turnTakerControllers = FindActiveHeroTurnTakerControllers();
            // The message is sent only when FindActiveHeroTurnTakerControllers yields exactly one
            // hero, so it can name that hero. With two or more heroes, no message is sent.
            if(turnTakerControllers.Count() == 1)
            {
                HeroTurnTakerController httc = turnTakerControllers.First();
                IEnumerator routine = SendMessage("Potential Sidekick causes " + httc.Name + " to draw 2 cards.", Priority.Low);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
            //Each player draws 2 cards
            IEnumerator drawRoutine = EachPlayerDrawsCards(new LinqTurnTakerCriteria((TurnTaker tt) => true), numberOfCards: 2);
            // The criteria accepts every turn taker, and each draws 2 cards.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawRoutine);
            }
            else
            {
                GameController.ExhaustCoroutine(drawRoutine);
                yield return null;
            }
        }
    }
}
