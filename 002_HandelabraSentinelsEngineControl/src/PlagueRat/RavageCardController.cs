/*
 * Deals 2 toxic damage from the villain character to the hero target with the highest HP. It then
 * plays as many "Infection" cards from the villain deck as there were hero targets actually
 * damaged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRat
{
    public class RavageCardController : CardController
    {
        public RavageCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			SpecialStringMaker.ShowHeroTargetWithHighestHP();
		} //constructor

		public override IEnumerator Play()
        {
			// Collects the resulting damage actions so the targets that were hit can be counted
			// afterwards.
			List<DealDamageAction> damages = new List<DealDamageAction>();
			IEnumerator highest = DealDamage(this.CharacterCard, (Card c) => c.IsHero, 2, DamageType.Toxic, false, false, damages, null, null, false, new TargetInfo(HighestLowestHP.HighestHP, 1, 1, new LinqCardCriteria((Card card) => card.IsHero, "the hero target with the highest HP")));

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(highest);
			}
			else
			{
				GameController.ExhaustCoroutine(highest);
				yield return null;
			}
			// Play 1 additional "Infection" card for each hero target dealt damage this way.
			int cardsToPlay = damages.Where(d => d.DidDealDamage && d.Target.IsHero).Select(dd => dd.Target).Distinct().Count();

			// Only actions that dealt damage to a hero count, once per target; if the damage was
			// prevented or went to a non-hero, the count is 0 and no Infection is played.
			IEnumerator playInfection = PlayCardsFromLocation(TurnTaker.Deck, "Infection", cardsToPlay);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(playInfection);
			}
			else
			{
				GameController.ExhaustCoroutine(playInfection);
				yield return null;
			}
		}
	} //class
}
