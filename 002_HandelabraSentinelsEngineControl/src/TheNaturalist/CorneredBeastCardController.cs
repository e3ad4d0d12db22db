/*
 * While the crocodile form is active and non-hero targets in play outnumber hero targets, this
 * card increases damage dealt by the hero's character card by 1 after asking whether to use the
 * crocodile effect. The question is asked during the non-real pass of the damage, and the answer
 * is kept in a field for the real pass. Its power destroys a chosen target with 3 or fewer HP. A
 * shown string reports both target counts.
 */
using System;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using System.Linq;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.TheNaturalist
{
	public class CorneredBeastCardController : NaturalistCardController
	{
		/// <summary>
		/// Refuses fast pretend coroutines exactly when the increase trigger could fire, because
		/// the pretend pass then has to ask the player. For example, crocodile with 4 non-hero and
		/// 3 hero targets gives false.
		/// </summary>
		public override bool AllowFastCoroutinesDuringPretend { get { return !IsCrocodile || GetNumberOfNonHeroTargetsInPlay() <= GetNumberOfHeroTargetsInPlay(); } }

		/// <summary>
		/// Carries the answer from the non-real pass to the real one; it starts false and is
		/// cleared after a real increase so the next damage asks again.
		/// </summary>
		private bool _activate;

		public CorneredBeastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			Func<string> getTargetsMessage = delegate()
			{
				int nonHeroes = GetNumberOfNonHeroTargetsInPlay();
				int heroes = GetNumberOfHeroTargetsInPlay();
				return "There are " + nonHeroes + " non-hero " + nonHeroes.ToString_SingularOrPlural("target", "targets") + " and " +
					heroes + " hero " + heroes.ToString_SingularOrPlural("target", "targets") + " in play.";
			};
			SpecialStringMaker.ShowSpecialString(getTargetsMessage);
		}

		public override void AddTriggers()
		{
			// The counts are compared at damage time: 3 non-hero against 3 hero targets does not
			// qualify, while 4 against 3 does.
			IncreaseDamageTrigger damageTrigger = new IncreaseDamageTrigger(base.GameController, (DealDamageAction dd) => IsCrocodile && dd.DamageSource.IsSameCard(base.CharacterCard) && GetNumberOfNonHeroTargetsInPlay() > GetNumberOfHeroTargetsInPlay(), new Func<DealDamageAction, IEnumerator>(this.MaybeIncreaseResponse), null, null, base.GetCardSource(null));
			AddTrigger(damageTrigger);
		}

		private IEnumerator MaybeIncreaseResponse(DealDamageAction p)
		{
			if (!IsRealAction())
			{
				List<bool> storedResults = new List<bool>();
				IEnumerator coroutine = ShouldActivateEffect(CROCODILE, storedResults);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				// An empty result list leaves the previously stored answer in place.
				if (storedResults.Count() > 0)
				{
					_activate = storedResults.First();
				}
			}
			if (_activate)
			{
				IEnumerator coroutine = base.IncreaseDamage(p, 1, false);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
					yield return null;
				}
				if (IsRealAction())
				{
					_activate = false;
				}
			}
			yield break;
		}

		private int GetNumberOfNonHeroTargetsInPlay() {
			return FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && !c.IsHero && c.IsTarget).Count();
		}

		private int GetNumberOfHeroTargetsInPlay() {
			return FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsHero && c.IsTarget).Count();
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Any target qualifies whatever its owner, as long as its current HP is 3 or less.
			IEnumerator coroutine = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsTarget && c.HitPoints.Value <= 3, "targets with 3 or fewer HP", false), false, null);

			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield break;
		}
	}
}
