using System;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// One-shot that switches to the tiny form, then chains damage from another hero target into a
	/// melee follow-up.
	/// </summary>
	public class CatchARideCardController : SkyScraperOneShotCardController
	{

		public CatchARideCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			this.SwitchToForm = TinyCharacterCard;

		}

		public override IEnumerator Play()
		{
			// first, change forms
			IEnumerator coroutine = base.Play();
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// then, a hero target other than Sky-Scraper deals 2 projectile damage to a target
			List<SelectCardDecision> selectVehicleResult = new List<SelectCardDecision>();

			// select a hero target to do the damage first
			coroutine = this.SelectCard(this.DecisionMaker, SelectionType.SelectTargetFriendly, new LinqCardCriteria(delegate (Card c) { return c.IsInPlayAndHasGameText && c.IsTarget && c.IsHero && c != base.CharacterCard; }, "hero targets other than " + base.CharacterCard.Title + " in play", false, false), selectVehicleResult, false, null);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Null when no eligible hero target is in play; the card then only switches forms.
			Card vehicle = this.GetSelectedCard(selectVehicleResult);
			// found an appropriate vehicle/hero to do this.
			if (vehicle != null)
			{
				List<DealDamageAction> damageStoredResults = new List<DealDamageAction>();
				coroutine = this.SelectTargetAndDealDamage(vehicle, 2, DamageType.Projectile, false, false, null, null, damageStoredResults);
				if (UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					this.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}

				// Sky-Scraper deals 2 melee damage to a target dealt damage
				// by the other target
				var damageDealtResults = from dd in damageStoredResults where dd.DidDealDamage select dd;
				if (damageDealtResults.Count() > 0)
				{
					// There's only one so we can easily catch it
					if (damageDealtResults.Count() == 1)
					{
						Card target = damageDealtResults.First().Target;
						coroutine = this.DealDamage(CharacterCard, target, 2, DamageType.Melee, true);
					}
					else // there are multiple targets to select from
					{
						// With several damaged targets the player picks one of them.
						coroutine = this.SelectTargetAndDealDamage(base.CharacterCard, 2, DamageType.Melee, false, true, c => damageDealtResults.Select(dd => dd.Target).Contains(c));
					}
					if (UseUnityCoroutines)
					{
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.ExhaustCoroutine(coroutine);
						yield return null;
					}
				}


			}

			yield break;
		}
	}
}
