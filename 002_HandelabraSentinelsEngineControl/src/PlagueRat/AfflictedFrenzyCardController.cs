/*
 * Makes infected heroes lash out at their own side. At the start of each turn of an infected hero
 * that is still active, every infected character card of that hero deals melee damage to the hero
 * target with the highest HP. The amount is recomputed from how many infected cards are in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class AfflictedFrenzyCardController : CardController
    {
        public AfflictedFrenzyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroTargetWithHighestHP();
			SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.IsHero && c.IsInfected, "infected hero"));
		} //constructor

        public override void AddTriggers()
        {
			AddStartOfTurnTrigger((TurnTaker tt) => tt.IsHero, DealDamageResponse, TriggerType.DealDamage, (PhaseChangeAction p) => IsInfected(p.ToPhase.TurnTaker) && !p.ToPhase.TurnTaker.IsIncapacitatedOrOutOfGame);
		} //AddTriggers()

		private IEnumerator DealDamageResponse(PhaseChangeAction phaseAction)
		{
			// Returns one more than the number of in-play infected cards with game text, so with
			// two such cards each hit deals 3.
			int? damageRedirect(Card card)
			{
				return new int?(1 + GameController.FindCardsWhere(c=>c.IsInPlayAndHasGameText&&c.IsInfected,true).Count());
			}
			IEnumerable<Card> heroesInfected = phaseAction.ToPhase.TurnTaker.CharacterCards.Where(c => c.IsInfected);
			foreach (Card infectedHero in heroesInfected)
			{
				IEnumerator deal = DealDamageToHighestHP(infectedHero, 1, (Card c) => c.IsHero, damageRedirect, DamageType.Melee);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(deal);
				}
				else
				{
					GameController.ExhaustCoroutine(deal);
					yield return null;
				}
			}
		} //DealDamageResponse
	} //class
}
