using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	/// <summary>
	/// One-shot that switches to the normal form and turns destroyed links into split projectile
	/// and fire damage.
	/// </summary>
	public class ExplosiveRevealCardController : SkyScraperOneShotCardController
	{
		public ExplosiveRevealCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			// switch to regular character form
			this.SwitchToForm = NormalCharacterCard;

			// show the number of link cards in play
			this.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(delegate (Card c) { return c.IsLink; }, "link"));

		}

		public override IEnumerator Play()
		{
			// "Switch forms, then destroy any number of link cards. This card deals X projectile damage and X fire damage in any combination to any number of targets, where X = the number of cards destroyed this way."
			// switch forms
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
			// destroy any number of link cards
			List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
			// Any number of links may be destroyed, including none.
			coroutine = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria(delegate (Card c){return c.IsLink;},"link"), null, false, 0, null, storedResults);
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			// find the number of cards destroyed
			int storedDestroyed = GetNumberOfCardsDestroyed(storedResults);
			// if there were any, deal projectile and fire damage to up to that many targets
			if (storedDestroyed > 0)
			{
				// Each point of damage goes to a target chosen in turn: X points of projectile
				// damage, then X points of fire damage, in any combination.
				int points = 2 * storedDestroyed;
				for (int n = 0; n < points; n++)
				{
					List<DealDamageAction> damageActions = new List<DealDamageAction>();
					DamageType damageType = n < storedDestroyed ? DamageType.Projectile : DamageType.Fire;
					damageActions.Add(new DealDamageAction(this.GetCardSource(null), new DamageSource(this.GameController, this.CharacterCard), null, 1, damageType, false, null, null, null, false));

					// Example: destroying 3 links gives 3 projectile and 3 fire damage to split.
					coroutine = this.SelectTargetsAndDealMultipleInstancesOfDamage(damageActions, null, null, new int?(1), new int?(1), false);
					// the last selection is run below
					if (n < points - 1)
					{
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
			}
			else // otherwise send a message
			{
				// When X is 0 nothing can be targeted, so only a message is shown.
				coroutine = this.SendMessage("No link cards were destroyed, so no damage will be dealt.", priority: Priority.High);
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
			yield break;
		}
		
	}
}
