/*
 * Each end of its own turn, picks the non-environment target with the lowest HP, leaving out the
 * one currently protected, and either moves this card next to it or stores it as a companion and
 * moves to the environment play area. Damage aimed at the protected card is redirected to this
 * card. The protected card is the stored companion if there is one, else the card this card is
 * next to. The companion lives in a card-property journal entry, so the redirect and the shown
 * strings read it through GetProtectedCard. It is cleared on leaving play and when moving next to
 * a new target.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
	public class BloogoCardController : CardController
	{
		/// <summary>
		/// Journal key under which the companion card is stored and read back.
		/// </summary>
		private const string COMPANION = "Companion";

		public BloogoCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// The first two strings show under opposite conditions, so exactly one of them appears
			// at any time.
			SpecialStringMaker.ShowNonEnvironmentTargetWithLowestHP(1, 1).Condition = () => GetProtectedCard() == null;
			SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => !c.IsEnvironment && c != GetProtectedCard(), "non-environment target other than the target Bloogo is protecting", useCardsSuffix: false)).Condition = () => GetProtectedCard() != null;
			// Guarded by its condition, so Title is only read when a protected card exists.
			SpecialStringMaker.ShowSpecialString(() => "Redirect any damage that would be dealt to " + GetProtectedCard().Title + " to " + Card.Title + ".").Condition = () => GetProtectedCard() != null;
		}

		public override void AddTriggers()
		{
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.NextToResponse, TriggerType.MoveCard);
			AddRedirectDamageTrigger((DealDamageAction dd) => GetProtectedCard() != null && dd.Target == GetProtectedCard(),() => Card);
			AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(false);
			// Clearing the entry here means a companion set before leaving play is not still
			// protected if the card comes back.
			AddAfterLeavesPlayAction(ResetCompanion);
		}

		private IEnumerator ResetCompanion()
		{
			SetCompanion(null);
			yield break;
		}

		private IEnumerator NextToResponse(PhaseChangeAction phaseChange)
		{
			List<Card> storedResults = new List<Card>();
			// Excluding the protected card means the search looks at other targets first; when
			// none qualify, the results stay empty and nothing moves.
			IEnumerator coroutine = this.FindTargetWithLowestHitPoints(1, (Card c) => !c.IsEnvironment && c != GetProtectedCard(), storedResults);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			Card heroCard = storedResults.FirstOrDefault();
			if (heroCard != null)
			{
				// If the target is not among the cards next to this card, the companion is cleared
				// and this card moves next to the target, which makes it the protected card.
				if (!(Card.GetAllNextToCards(true).Contains(heroCard)))
				{
					SetCompanion(null);
					coroutine = base.MoveCard(this.Card, heroCard.NextToLocation);
				}
				else
				{
					// Otherwise the target becomes the companion, because in the environment play
					// area there is no next-to card left to protect.
					SetCompanion(heroCard);
					coroutine = SendMessage("Bloogo protects " + heroCard.Title + " in the environment play area.");
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
					}
					coroutine = base.MoveCard(this.Card, base.FindEnvironment().TurnTaker.PlayArea);
				}
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			yield break;
		}

		private Card GetProtectedCard()
		{
			// The companion takes priority over the next-to card; with neither, this returns null
			// and the redirect trigger does not fire.
			Card companion = GetCompanion();
			if (companion != null)
				return companion;
			return GetCardThisCardIsNextTo();
		}

		private void SetCompanion(Card card)
		{
			this.AddCardPropertyJournalEntry(COMPANION, card);
		}

		private Card GetCompanion()
		{
			return GetCardPropertyJournalEntryCard(COMPANION);
		}
	}
}
