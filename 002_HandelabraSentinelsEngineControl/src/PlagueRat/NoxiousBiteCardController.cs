/*
 * Hits the weakest hero and then spreads infection. The villain character deals H toxic damage to
 * the hero target with the lowest HP, an "Infection" card is played from the villain deck, and the
 * deck is shuffled. The three steps run strictly in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class NoxiousBiteCardController : CardController
    {
        public NoxiousBiteCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroTargetWithLowestHP();
		} //constructor

		public override IEnumerator Play()
        {
			IEnumerator lowestDamage = DealDamageToLowestHP(this.CharacterCard,1,(Card c)=>c.IsHero, H, DamageType.Toxic);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(lowestDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(lowestDamage);
				yield return null;
			}

			IEnumerator infection = PlayCardFromLocation(TurnTaker.Deck, "Infection", true);

			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(infection);
			}
			else
			{
				GameController.ExhaustCoroutine(infection);
			}

			// Shuffling comes last so the deck order no longer reflects the search for the
			// Infection card.
			IEnumerator deckShuffle = ShuffleDeck(DecisionMaker,TurnTaker);
			if(UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(deckShuffle);
			}
			else
			{
				GameController.ExhaustCoroutine(deckShuffle);
			}

		} //Play
    } //class
}
