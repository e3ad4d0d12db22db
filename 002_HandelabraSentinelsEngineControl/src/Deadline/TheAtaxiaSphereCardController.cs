/*
 * At the end of its own turn, deals 2 infernal damage to the hero target with the lowest HP. If
 * that damage landed on a hero character card, the player who owns it chooses between discarding a
 * card and shuffling their trash into their deck. The damage results go into a list so the
 * follow-up can see which target was hit and whether damage was actually dealt.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Deadline
{
	public class TheAtaxiaSphereCardController : CardController
	{
		public TheAtaxiaSphereCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows one hero target ranked lowest by HP, the same pick the end-of-turn damage
			// makes.
			SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
		}

		public override void AddTriggers()
		{
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageAndMakeChoiceResponse, TriggerType.DealDamage);
		}

		private IEnumerator DealDamageAndMakeChoiceResponse(PhaseChangeAction p)
		{
			List<DealDamageAction> storedResults = new List<DealDamageAction>();
			//"...deals the Hero target with the lowest HP 2 infernal damage."
			IEnumerator coroutine = DealDamageToLowestHP(Card, 1, (Card c) => c.IsHero, 2, DamageType.Infernal, storedResults: storedResults, numberOfTargets: 1);
			if (this.UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
			}

			DealDamageAction dd = storedResults.FirstOrDefault();
			// The choice is skipped when there are no results, when no damage was dealt, or when
			// the target is not a hero character card.
			if (dd != null && dd.Target != null && dd.Target.IsHeroCharacterCard && dd.DidDealDamage)
			{
				List<Function> options = new List<Function>();
				TurnTaker tt = dd.Target.Owner;
				if (tt.IsHero)
				{
					//"If that hero does not discard 1 card, ... shuffles their discard pile into their deck."
					HeroTurnTakerController hero = FindHeroTurnTakerController(tt.ToHero());
					// Discarding is offered only while the hero has cards in hand; otherwise only
					// the shuffle is left, and its forced-action message explains why.
					options.Add(new Function(hero, "Discard 1 card", SelectionType.DiscardCard, () => SelectAndDiscardCard(hero), hero.HasCardsInHand));
					options.Add(new Function(hero, "Shuffle trash into deck", SelectionType.ShuffleTrashIntoDeck, () => ShuffleTrashIntoDeck(hero.TurnTaker), forcedActionMessage: hero.Name + " has no cards to discard, and must shuffle their trash into their deck."));
					
					coroutine = SelectAndPerformFunction(hero, options);
					if (this.UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(coroutine);
					}
					else
					{
						GameController.ExhaustCoroutine(coroutine);
					}
				}
			}
			yield break;
		}
	}
}
