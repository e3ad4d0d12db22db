/*
 * At the end of this deck's turn, announces and then destroys all hero targets in play with 2 or
 * fewer HP. While Tempest is active in the game, it also raises damage dealt to hero targets by 1.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.ProletariatTeam
{
	public class VyktorCardController : CardController
	{
		public VyktorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyTargetsResponse, TriggerType.DestroyCard);

			//While Tempest is active, increase damage dealt to hero targets by 1.
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.Target.IsHero && IsHeroActiveInThisGame("TempestCharacter"), 1);
		}

		private IEnumerator DestroyTargetsResponse(PhaseChangeAction phaseChange)
		{
			// IsTarget is tested before HitPoints.Value, so HP is read only for targets. A hero
			// target at 2 HP is destroyed, and one at 3 survives.
			var criteria = new LinqCardCriteria((Card c) => c.IsHero && c.IsTarget && c.IsInPlay && c.HitPoints.Value <= 2, (string)null, true);
			IEnumerable<Card> cards = FindCardsWhere(criteria);

			if (cards.Count() > 0)
			{
				Log.Debug("Cards: " + cards.ToRecursiveString());
				IEnumerator coroutine = SendMessage("Vyktor destroys all hero targets with 2 or fewer HP...", Priority.Low, cards, true);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				// The criteria are passed here instead of the earlier list, so the cards to
				// destroy are matched again at destruction time.
				coroutine = DestroyCards(DecisionMaker, criteria);

				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(coroutine);
				}
				else
				{
					GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}
		}
	}
}
