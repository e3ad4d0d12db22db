/*
 * Deals lightning damage from the villain character card to the hero target with the highest HP.
 * The amount is one more than the number of crew cards in play with game text. After the damage,
 * LaParadojaMagnifica is played from the villain trash.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    public class AllTogetherNowCardController : CardController
    {
        public AllTogetherNowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Shows which hero target currently has the highest HP, which is the target the play
			// damage will hit.
			base.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
		}

        public override IEnumerator Play()
        {
			// The crew count is taken each time the delegate is called: with 3 crew in play the
			// damage is 4, and with none it is 1.
			Func<Card, int?> deal1PlusNumCrewDamage = delegate (Card card)
			{
				IEnumerable<Card> crewInPlay = this.GameController.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsCrew, true);
				return new int?(crewInPlay.Count<Card>() + 1);
			};
			IEnumerator coroutine = base.DealDamageToHighestHP(base.CharacterCard, 1, (Card c) => c.IsHero, deal1PlusNumCrewDamage, DamageType.Lightning, false, false, null, null, null, null, false);
			// Looks up the card by identifier in this turn taker's trash; it runs only after the
			// damage coroutine has finished.
			IEnumerator playParadojaCoroutine = base.PlayCardFromLocation(base.TurnTakerController.TurnTaker.Trash, "LaParadojaMagnifica", true, null, false, true, true);
			if (base.UseUnityCoroutines)
            {
				yield return base.GameController.StartCoroutine(coroutine);
				yield return base.GameController.StartCoroutine(playParadojaCoroutine);
			}
            else
            {
				base.GameController.ExhaustCoroutine(coroutine);
				base.GameController.ExhaustCoroutine(playParadojaCoroutine);
				yield return null;
			}
			yield break;
        }
    }
}
