/*
 * Plays as a one-shot that puts Sky-Scraper in normal form, then destroys link cards, environment
 * cards and ongoings in that order, after which heroes gain 1 HP. The constructor only sets the
 * target form and a status list of cards this effect can hit. Play relies on base.Play running
 * first to do the form switch.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
	public class EmergencyEvacCardController : SkyScraperOneShotCardController
	{


		public EmergencyEvacCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria(delegate (Card c)
			{
				// Any environment card counts here, not only environment targets, alongside every
				// link card and villain ongoing.
				return c.IsLink || c.IsEnvironment ||
				(c.IsVillain && c.IsOngoing);
			}, delegate ()
			{
				// The label flips on whether this card's owner counts as villain.
				return base.IsVillain(base.TurnTaker) ? "link, environment and hero ongoing" : "link, environment and villain ongoing";
			}, true, false));

			this.SwitchToForm = NormalCharacterCard;
		}

		public override IEnumerator Play()
		{
			// switch to form 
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
			
			// destroy one of each
			IEnumerator destroyLinksCoroutine = this.DestroyCards(this.DecisionMaker, c => c.IsLink);
			IEnumerator destroyEnvironmentCoroutine = this.DestroyCards(this.DecisionMaker, c => c.IsEnvironment);
			string details = base.IsVillain(base.TurnTaker) ? "hero ongoing" : "villain ongoing";
			// The ongoing step passes 2 as its card count and 0 as its required decision count.
			IEnumerator destroyOngoingsCoroutine = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria( c => IsVillain(c) && c.IsOngoing, details, true, false), 2, false, 0);

			// Links are handled first, then environment, then ongoings, each finishing before the
			// next begins; the non-Unity branch exhausts all three before its one yield.
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(destroyLinksCoroutine);
				yield return this.GameController.StartCoroutine(destroyEnvironmentCoroutine);
				yield return this.GameController.StartCoroutine(destroyOngoingsCoroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(destroyLinksCoroutine);
				this.GameController.ExhaustCoroutine(destroyEnvironmentCoroutine);
				this.GameController.ExhaustCoroutine(destroyOngoingsCoroutine);
				yield return null;
			}

			// heroes gain 1 hp
			coroutine = this.GainHP(this.DecisionMaker, c => c.IsHero, 1);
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
