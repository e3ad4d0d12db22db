/*
 * Guise ongoing card that redirects the first damage dealt to Guise's character card each turn
 * onto the non-hero target with the lowest HP. Its special string shows which target that
 * currently is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class TotalBeefcakeCardController : GuiseOngoingCardController
	{
		public TotalBeefcakeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows one lowest-HP non-hero target, using the same non-hero filter as the redirect
			// below.
			base.SpecialStringMaker.ShowNonHeroTargetWithLowestHP(1, 1);
		}

		/// <summary>
		/// Card property key that the first-time-per-turn trigger uses to record that this turn's
		/// redirect has already happened.
		/// </summary>
		private const string FirstTimeDamage = "FirstTimeDamage";

		#region overrides

		public override void AddTriggers()
		{
			//The first time each turn {Guise} is dealt damage, that damage is redirected to the non-hero target with the lowest HP.
			AddFirstTimePerTurnRedirectTrigger((DealDamageAction dd) => dd.Target == CharacterCard, FirstTimeDamage,
				TargetType.LowestHP, (Card c) => !c.IsHero, 1, false);

			base.AddTriggers();
		}

		private IEnumerator RedirectResponse(DealDamageAction dd)
		{
			base.SetCardPropertyToTrueIfRealAction(FirstTimeDamage, null);

			List<Card> storedResults = new List<Card>();
			IEnumerator coroutine = base.FindTargetWithLowestHitPoints(1, (Card c) => !c.IsHero, storedResults, null);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			Card card = storedResults.FirstOrDefault<Card>();
			if (card != null)
			{
				coroutine = base.RedirectDamage(dd, card, false);
				if (this.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
			}

			yield break;
		}

		#endregion overrides
	}
}
