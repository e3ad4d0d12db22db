/*
 * Strengthens the villain while infections spread. Damage dealt by the villain character card or
 * by any infected card is increased by 1, and at the end of the villain turn the character regains
 * HP for each infected card in play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class PlagueLocusCardController : CardController
    {
        public PlagueLocusCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
        {
			SpecialStringMaker.ShowNumberOfCards(new LinqCardCriteria(c => c.IsInfected, "infected hero"));
		}

        public override void AddTriggers()
		{
			//Increased Damage
			this.AddIncreaseDamageTrigger(dd => dd.DamageSource.IsSameCard(CharacterCard) || dd.DamageSource.IsCard && dd.DamageSource.Card.IsInfected, 1);

			AddEndOfTurnTrigger(tt => tt == TurnTaker, RepairResponse, TriggerType.GainHP);
		} // AddTriggers()

		private IEnumerator RepairResponse(PhaseChangeAction phaseChange)
		{
			// The amount is passed as a function, so the count is taken when the gain resolves:
			// three infected cards in play heal 3, none heal 0.
			IEnumerator gain = GainHP(CharacterCard, () => GameController.FindCardsWhere((Card card) => card.IsInPlay && card.IsInfected, true).Count());
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(gain);
			}
			else
			{
				GameController.ExhaustCoroutine(gain);
				yield return null;
			}
		} // RepairResponse
	} //class
}
