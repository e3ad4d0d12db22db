/*
 * Drives a villain-team character card whose end-of-turn effect depends on whether the card
 * identified as "Chiquito" is in play. On the front side, the owner's end-of-turn trigger does one
 * of two things. It has the character damage the highest-HP hero target, or it returns Chiquito
 * from the trash and makes the hero with the most cards in hand discard. Advanced mode adds a hero
 * ongoing destruction. On the flipped side, a hero ongoing is picked and its owner chooses between
 * discarding two cards and losing that ongoing.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Controller.MMFFCC;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
	public class LaCapitanTeamCharacterCardController : VillainTeamCharacterCardController
	{
		public LaCapitanTeamCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// The location display is always shown, while the two displays below are mutually
			// exclusive, switched by the same in-play check so the status shows whichever
			// end-of-turn branch would apply.
			SpecialStringMaker.ShowLocationOfCards(new LinqCardCriteria((Card c) => c.Identifier == "Chiquito", "Chiquito"));
			
			System.Func<bool> isChiquitoInPlay = () => this.FindCardsWhere(c => c.IsInPlay && c.Identifier == "Chiquito").Count() > 0;
			SpecialStringMaker.ShowHeroTargetWithHighestHP().Condition = isChiquitoInPlay;
			SpecialStringMaker.ShowHeroWithMostCards(true).Condition = () => !isChiquitoInPlay();
		}
		
        public override void AddSideTriggers()
        {
            // Which triggers get registered depends on Card.IsFlipped at the moment this runs; the
            // flipped side replaces both front-side triggers with the choice-based response.
            if (!Card.IsFlipped)
			{
				AddSideTrigger(AddEndOfTurnTrigger(tt => tt == TurnTaker, EndTurnDamageOrDiscardResponse, new TriggerType[] { TriggerType.DealDamage, TriggerType.DiscardCard }));
				// Advanced mode adds a second end-of-turn trigger on the front side only.
				if (TurnTaker.IsAdvanced)
				{
					AddSideTrigger(AddEndOfTurnTrigger(tt => tt == TurnTaker, EndTurnDestroyResponse, TriggerType.DestroyCard));
                }
			}
			else
			{
				AddSideTrigger(AddEndOfTurnTrigger(tt => tt == TurnTaker, EndTurnIncapDestroyResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.DiscardCard }));
			}
        }
		
		private IEnumerator EndTurnDamageOrDiscardResponse(PhaseChangeAction p)
		{
			// Chiquito counts only when in play and not under another card; in that case the
			// character card deals 3 energy damage to the single hero target with the highest HP,
			// and no discard happens.
			if (this.FindCardsWhere(c => c.IsInPlay && c.Identifier == "Chiquito" && !c.IsUnderCard).Count() > 0)
			{
				IEnumerator coroutine = base.DealDamageToHighestHP(CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Energy, false, false, null, 1, null, null, false);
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
				// Otherwise Chiquito is fetched, and only if it sits in the villain trash is it
				// moved back into the play area before the discard; anywhere else it stays where
				// it is.
				Card chiquito = this.FindCard("Chiquito");
				if (chiquito.Location == TurnTaker.Trash) {
					IEnumerator move = MoveCard(chiquito, TurnTaker.PlayArea, false, true, false, true, false, null, null, null, false, false, false);
					if (base.UseUnityCoroutines) {
						yield return base.GameController.StartCoroutine(move);
					} else {
						base.GameController.ExhaustCoroutine(move);
						yield return null;
					}
				}
				
				List<TurnTaker> storedResults = new List<TurnTaker>();
				// Exactly one hero turn taker is asked for; if none is stored, the discard is
				// skipped.
				IEnumerator find = base.FindHeroWithMostCardsInHand(storedResults, 1, 1, null, null, false);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(find);
				}
				else
				{
					base.GameController.ExhaustCoroutine(find);
					yield return null;
				}
				
				TurnTaker turnTaker = storedResults.FirstOrDefault<TurnTaker>();
				
				if (turnTaker != null) {
					// The chosen hero picks which of their own cards to discard, so the villain
					// side only decides who discards.
					IEnumerator discard = SelectAndDiscardCard(FindHeroTurnTakerController(turnTaker as HeroTurnTaker), false, null, null, SelectionType.DiscardCard);
					if (base.UseUnityCoroutines) {
						yield return base.GameController.StartCoroutine(discard);
					} else {
						base.GameController.ExhaustCoroutine(discard);
						yield return null;
					}
				}
			}
			
			yield break;
		}
		
		private IEnumerator EndTurnDestroyResponse(PhaseChangeAction p)
		{
			// One in-play hero ongoing is selected by the decision maker and destroyed.
			IEnumerator coroutine = base.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && c.IsInPlay && c.IsOngoing, (System.Func<string>)null, true, false), false, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			
			yield break;
		}
		
		private IEnumerator EndTurnIncapDestroyResponse(PhaseChangeAction p)
		{
			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
			// The decision maker picks the ongoing but does not destroy it yet; the stored
			// decision is read so its owner can be offered an alternative.
			IEnumerator coroutine = base.SelectCard(DecisionMaker, SelectionType.DestroyCard, new LinqCardCriteria((Card c) => c.IsHero && c.IsInPlay && c.IsOngoing, "hero ongoing", true, false), storedResults, false);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			
			SelectCardDecision ongoing = storedResults.FirstOrDefault<SelectCardDecision>();
			if (ongoing != null && ongoing.SelectedCard != null) {
				List<Card> cards = new List<Card>();
				cards.Add(ongoing.SelectedCard);
				
				// The ongoing's owner makes the choice, and cards passes the ongoing along as the
				// card tied to that choice.
				HeroTurnTakerController hero = FindHeroTurnTakerController(ongoing.SelectedCard.Owner as HeroTurnTaker);
				List<Function> functions = new List<Function>();
				// The discard-two option takes hero.HasCardsInHand as its condition, while the
				// destroy option takes none, so a hero with an empty hand is still left with
				// destroying the ongoing.
				Function discardOption = new Function(hero, "Discard two cards", SelectionType.DiscardCard, () => SelectAndDiscardCards(hero, new int?(2), false, null, null, false, null, null, null, SelectionType.DiscardCard, null), hero.HasCardsInHand, null);
				functions.Add(discardOption);

				Function destroyOption = new Function(hero, string.Format("Destroy {0}", ongoing.SelectedCard.Title), SelectionType.DestroyCard, () => DestroyCard(ongoing.SelectedCard, false, null, null, null, null, null, null), null, null);
				functions.Add(destroyOption);
            
				if (functions.Count<Function>() > 0) {
					coroutine = SelectAndPerformFunction(hero, functions, false, null, null, null, cards);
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
