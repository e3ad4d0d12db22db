/*
 * When played, finds the hero target with the most cards in play, has the villain character card
 * deal it 3 melee damage, then makes that target's owner either discard two cards or destroy one
 * of their equipment cards. The chosen card travels through storedResults: the find step fills it,
 * the damage step filters on it, and the final choice looks up its owner from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.PlagueRatTeam
{
	public class SeekAndDestroyCardController : CardController
	{
		public SeekAndDestroyCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{

		}

		public override IEnumerator Play()
		{
			List<Card> storedResults = new List<Card>();
			// The target is left null because the selection below supplies it; the damage itself
			// is dealt in a separate step with the same 3 melee.
			DealDamageAction damageInfo = new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 3, DamageType.Melee);

			IEnumerator coroutine = FindHeroTargetWithMostCardsInPlay(storedResults, SelectionType.SelectTarget, 1, 1, null, null, damageInfo);
			// Under Unity the engine runs the step as a coroutine; otherwise ExhaustCoroutine runs
			// it to completion before the next step starts.
			if (UseUnityCoroutines)
			{ 
				yield return GameController.StartCoroutine(coroutine); 
			} 
			else 
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// The predicate matches only the stored card, so if nothing was found no target takes
			// damage.
			coroutine = DealDamage(CharacterCard, (Card c) => storedResults.Contains(c), 3, DamageType.Melee);
			if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }

			// Skips the choice when no target was found.
			if (storedResults.FirstOrDefault() != null)
			{
				HeroTurnTaker httt = storedResults.FirstOrDefault().Owner.ToHero();
				HeroTurnTakerController httc = FindHeroTurnTakerController(httt);
				List<Function> functions = new List<Function>();
				// Each option is offered only when it can be done: with one card in hand,
				// discarding is disabled and only the equipment option remains.
				functions.Add(new Function(httc, "Discard 2 cards", SelectionType.DiscardCard, () => SelectAndDiscardCards(httc, 2), httc.HeroTurnTaker.Hand.Cards.Count() >= 2));
				functions.Add(new Function(httc, "Destroy 1 equipment card", SelectionType.DestroyCard, () => SelectAndDestroyCard(httc, new LinqCardCriteria((Card c) => IsEquipment(c) && c.Owner == httc.TurnTaker, "equipment belonging to hero target with most cards in play")), httc.HeroTurnTaker.HasCardsWhere((Card c) => c.IsInPlay && IsEquipment(c))));
				// When both options are disabled, this message is shown instead.
				coroutine = SelectAndPerformFunction(httc, functions, false, null, null, httc.Name + " has no cards to discard or equipment to destroy.");
				if (UseUnityCoroutines) { yield return GameController.StartCoroutine(coroutine); } else { GameController.ExhaustCoroutine(coroutine); yield return null; }
			}
		}
	}
}
