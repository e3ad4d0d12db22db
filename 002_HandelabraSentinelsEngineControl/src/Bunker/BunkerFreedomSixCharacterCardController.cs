/*
 * Implements a hero character card's power and its three incapacitated abilities. Each one is a
 * chain of engine actions in which a later step may read results stored by an earlier one. Every
 * action is an IEnumerator that is either yielded to the engine as a coroutine or exhausted in
 * place, depending on UseUnityCoroutines, so the steps finish in the written order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class BunkerFreedomSixCharacterCardController : HeroCharacterCardController
	{
		public BunkerFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		/// <summary>
		/// Index 0 lets a hero draw, 1 destroys an ongoing card, and 2 returns a card from a hero
		/// trash to its owner's deck; any other index yields null and does nothing.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						IEnumerator drawCardE = SelectHeroToDrawCard(HeroTurnTakerController);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(drawCardE);
						}
						else
						{
							base.GameController.ExhaustCoroutine(drawCardE);
						}
						break;
					}
				case 1:
					{
						IEnumerator destroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true));
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroy);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroy);
						}
						break;
					}
				case 2:
					{
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						IEnumerator e = SelectCard(HeroTurnTakerController, SelectionType.MoveCardOnDeck, new LinqCardCriteria((Card c) => c.IsInTrash && c.Location.IsHero, "cards in a hero trash", false), storedResults);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(e);
						}
						else
						{
							base.GameController.ExhaustCoroutine(e);
						}
						// The move happens only when the selection finished with a card; a
						// declined or empty choice leaves the trash untouched.
						if (storedResults.Any((SelectCardDecision d) => d.Completed && d.SelectedCard != null))
						{
							Card selectedCard = storedResults.FirstOrDefault().SelectedCard;
							// The destination is the selected card's owner's deck, not this
							// hero's, so a card from another hero's trash goes back to that hero.
							Location heroDeck = selectedCard.Owner.Deck;
							e = MoveCard(selectedCard, heroDeck, false, false, false, true, false, null, null, null, false, false, false);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(e);
							}
							else
							{
								base.GameController.ExhaustCoroutine(e);
							}
						}
						break;
					}
				default:
					{
						yield return null;
						break;
					}
			}
			yield break;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			/*
			 * Discard a Mode. If you do, destroy an ongoing card.
			 */
			List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
			IEnumerator discard = SelectAndDiscardCard(HeroTurnTakerController, false, (Card c) => c.IsMode, storedResults, SelectionType.DiscardCard);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(discard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(discard);
			}
			// The destroy depends on an actual discard: with no Mode in hand, or none discarded,
			// the power ends here.
			if (DidDiscardCards(storedResults))
			{
				IEnumerator destroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true));
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(destroy);
				}
				else
				{
					base.GameController.ExhaustCoroutine(destroy);
				}
			}
			yield break;
		}
	}
}
