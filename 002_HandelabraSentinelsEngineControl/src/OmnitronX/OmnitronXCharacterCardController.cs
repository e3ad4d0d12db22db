/*
 * Provides a hero character card's power and its three incapacitated abilities. The power asks for
 * any deck, then reveals that deck's top card and either plays it or discards it. The abilities
 * let one player draw, let one player play a card, or give a chosen target a damage reduction of
 * 1. That reduction lasts until this hero's next turn starts. Each step waits for its engine
 * coroutine before it reads the decision list that coroutine filled.
 */
using System;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller.OmnitronX;

namespace Handelabra.Sentinels.Engine.Controller.OmnitronX
{
	public class OmnitronXCharacterCardController : HeroCharacterCardController
	{
		public OmnitronXCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Reveal the top card of a deck. Play or discard it.
			var storedResults = new List<SelectLocationDecision>();
			// The predicate accepts every location, so any deck may be chosen; the choice is
			// recorded in storedResults.
			IEnumerator coroutine = this.SelectADeck(this.DecisionMaker, SelectionType.RevealCardsFromDeck, (Location l) => true, storedResults, false);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			// Guards against a declined or missing deck choice before the first result is read.
			if (base.DidSelectDeck(storedResults))
			{
				Location location = storedResults.First<SelectLocationDecision>().SelectedLocation.Location;
				if (location != null)
				{
					coroutine = base.RevealCard_PlayItOrDiscardIt(location, true, false, null, null, false, base.TurnTaker);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(coroutine);
					}
				}
			}
			yield break;
		}

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Indexes 0, 1 and 2 map to the three abilities; any other index does nothing.
			switch (index)
			{
				case 0:
					// One player may draw a card now.
					var draw_coroutine = this.SelectHeroToDrawCard(this.DecisionMaker, false, true, false, null, null, null);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(draw_coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(draw_coroutine);
					}

					break;

				case 1:
					// One player may play a card now.
					var play_coroutine = this.SelectHeroToPlayCard(this.DecisionMaker, false, true, false, null, null, null, false, true);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(play_coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(play_coroutine);
					}

					// Ends the coroutine directly, which has the same effect as the break in the
					// other cases because nothing follows the switch.
					yield break;

				case 2:
					// Reduce damage dealt to a target by 1 until the start of your next turn.
					var reduce_storedResults = new List<SelectCardDecision>();
					// Any target in play with game text may be chosen, villain targets included.
					var reduce_coroutine = this.SelectCard(this.DecisionMaker, SelectionType.SelectTargetFriendly, new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c.IsTarget, "targets in play", false), reduce_storedResults, false, null);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(reduce_coroutine);
					}
					else
					{
						base.GameController.ExhaustCoroutine(reduce_coroutine);
					}
					// Skips the effect when no decision was recorded, and the check below also
					// skips a decision that has no card.
					if (reduce_storedResults.Count<SelectCardDecision>() > 0)
					{
						Card selectedCard = reduce_storedResults.First<SelectCardDecision>().SelectedCard;
						if (selectedCard != null)
						{
							// The reduction applies only to the chosen card, covers damage from
							// any source, and ends at the start of this hero's next turn; a 3
							// damage hit on it becomes 2.
							var reduceDamageStatusEffect = new ReduceDamageStatusEffect(1);
							reduceDamageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard;
							reduceDamageStatusEffect.UntilStartOfNextTurn(TurnTaker);
							reduce_coroutine = this.AddStatusEffect(reduceDamageStatusEffect, true);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(reduce_coroutine);
							}
							else
							{
								base.GameController.ExhaustCoroutine(reduce_coroutine);
							}
						}
					}

					break;
			}
		}
	}
}
