/*
 * Delivers two attacks from the villain character, 3 toxic to the lowest-HP hero target and 5
 * melee to the highest-HP hero target, then plays an "Infection" card from the villain deck.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class ToothAndClawCardController : CardController
    {
        public ToothAndClawCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroTargetWithLowestHP();
			SpecialStringMaker.ShowHeroTargetWithHighestHP();
		} //constructor

		public override IEnumerator Play()
        {
			//3 toxic damage to the hero with the lowest HP and 5 melee damage to the hero with the highest HP.
			IEnumerator lowestDamage = DealDamageToLowestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 3, DamageType.Toxic);
			IEnumerator highestDamage = DealDamageToHighestHP(this.CharacterCard, 1, (Card c) => c.IsHero, 5, DamageType.Melee);

			// Both attacks are built first but run one after the other, the lowest-HP hit before
			// the highest-HP hit. Both finish before the Infection card is played, and each is
			// awaited or exhausted fully before the next starts.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(lowestDamage);
				yield return GameController.StartCoroutine(highestDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(lowestDamage);
				GameController.ExhaustCoroutine(highestDamage);
				yield return null;
			}

			IEnumerator infection = PlayCardFromLocation(TurnTaker.Deck, "Infection", false);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(infection);
			}
			else
			{
				GameController.ExhaustCoroutine(infection);
			}
		} // Play
	} //class
}
