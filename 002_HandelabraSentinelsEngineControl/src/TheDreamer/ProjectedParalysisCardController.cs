using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// One-shot card that stops the hero with the most cards in play from playing cards for a turn.
	/// </summary>
	public class ProjectedParalysisCardController : CardController
	{
		public ProjectedParalysisCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
            // Find the hero with the most cards in play.
            List<TurnTaker> storedResults = new List<TurnTaker>();
            IEnumerator coroutine;
            // Only the first result is used, so on a tie a single hero is affected.
            coroutine = FindHeroWithMostCardsInPlay(storedResults);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}
			
			// If a hero was selected
			if (storedResults.Count() > 0)
			{
				// Select that hero
				TurnTaker selectedTurnTaker = storedResults.First();
				
				// Create a status effect
				CannotPlayCardsStatusEffect cannotUseCards = new CannotPlayCardsStatusEffect();
				// with the following selected turn taker
                cannotUseCards.TurnTakerCriteria.IsSpecificTurnTaker = selectedTurnTaker;
                // Until the start of next turn
                cannotUseCards.UntilStartOfNextTurn(this.TurnTaker);
				
                // apply the status effect
                coroutine = AddStatusEffect(cannotUseCards);
				if (base.UseUnityCoroutines)
				    yield return base.GameController.StartCoroutine(coroutine);
				else
				{
				    base.GameController.ExhaustCoroutine(coroutine);
				    yield return null;
				}
			}
		}
	}
}
