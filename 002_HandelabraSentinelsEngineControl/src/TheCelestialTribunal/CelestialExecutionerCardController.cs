/*
 * Environment card that, at the start of each environment turn, deals 3 energy damage to each
 * target with a Trial next to it, and reveals the deck for a Trial only when that damage step
 * dealt none. The damage results are collected so the fallback can inspect them.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.TheCelestialTribunal
{
	public class CelestialExecutionerCardController : CardController
	{
		public CelestialExecutionerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.NextToLocation.Cards.Where((Card nc) => nc.IsTrial).Count() > 0, "targets next to trials", false, false, null, null), null);
		}

		public override void AddTriggers()
		{
			//At the start of the environment turn, this card deals 3 energy damage to each target next to a trial.
			AddStartOfTurnTrigger((TurnTaker tt) => tt.IsEnvironment, StartOfTurnResponse, new TriggerType[]
			{
				TriggerType.DealDamage,
				TriggerType.PutIntoPlay,
			});
		}

		private IEnumerator StartOfTurnResponse(PhaseChangeAction p)
		{
			// Filled by DealDamage with the damage actions it performs; DidDealDamage reads it
			// afterward to choose whether the fallback runs.
			List<DealDamageAction> storedDamage = new List<DealDamageAction>();
			IEnumerator e = DealDamage(Card, (Card c) => c.NextToLocation.Cards.Where((Card nc) => nc.IsTrial).Count() > 0, 3, DamageType.Energy, false, false, storedDamage, null, null, false, null, null, false);
			// The damage step must finish before the list is read, which both branches ensure:
			// Unity yields on the coroutine and the other path exhausts it first.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(e);
			}
			else
			{
				GameController.ExhaustCoroutine(e);
				yield return null;
			}

			// When no target has a Trial next to it the list stays empty, so this branch runs and
			// a Trial is revealed instead.
			if (!DidDealDamage(storedDamage))
			{
				//otherwise, the environment reveals until it plays one trial card, then discards the rest.
				e = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, null, new LinqCardCriteria((Card c) => c.IsTrial, "trial", true), true, null, null, null, false, 1);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(e);
				}
				else
				{
					GameController.ExhaustCoroutine(e);
					yield return null;
				}
			}
		}
	}
}
