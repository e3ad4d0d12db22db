/*
 * Implements a hero character card's power and three incapacitated abilities as coroutines built
 * from engine helper calls. Each step builds an inner coroutine and runs it through the same
 * two-way branch before the next step is built, so the steps happen in the order written. The
 * constructor adds a display of the card's unlucky token pool, shown only while that pool's
 * current value is above zero. The incapacitated effects read what earlier steps did from result
 * lists that the helpers fill in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Guise
{
	public class GuiseCharacterCardController : HeroCharacterCardController
	{
		public GuiseCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

			// The condition is a lambda read later, not a value fixed here, so the pool line
			// follows the current count: with 0 tokens it is hidden, and with 1 or more it shows.
			SpecialStringMaker.ShowTokenPool(Card.FindTokenPool(TokenPool.UnluckyPoolIdentifier)).Condition = () => CharacterCard.FindTokenPool(TokenPool.UnluckyPoolIdentifier).CurrentValue > 0;
		}

		/// <summary>
		/// The index is ignored, so every power index has the same effect. The damage source is
		/// this card, and it deals 1 melee damage to one chosen target after the draw-or-play step.
		/// </summary>
		public override IEnumerator UsePower(int index = 0)
		{
			// Draw a card or play a card.
			IEnumerator coroutine = DrawACardOrPlayACard(DecisionMaker, false);
			// Under Unity the inner coroutine is started and awaited. Otherwise ExhaustCoroutine
			// is called on it and null is yielded, so the method stays an iterator. Every later
			// step in this file repeats this branch.
			if (UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Deal 1 target 1 melee damage.
			coroutine = SelectTargetAndDealDamage(Card, 1, DamageType.Melee);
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

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Only indexes 0, 1 and 2 have a case. Any other index matches nothing, and the
			// ability does nothing.
			switch (index)
			{
				// One player may discard a card.
				case 0:
					{
						// SelectHeroToDiscardCard fills this list. It is the only way the
						// follow-up below learns which card was discarded and by whom.
						List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
						IEnumerator coroutine = SelectHeroToDiscardCard(DecisionMaker, false, false, false, null, null, null, storedResults);
						if (UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}
						// Only the first stored discard is examined. If no discard took place, the
						// whole follow-up is skipped.
						if (DidDiscardCards(storedResults, 1))
						{
							Card discarded = storedResults.First().CardToDiscard;
							// Reset to null so that a discarded card that is neither one-shot,
							// ongoing nor equipment leaves nothing to run.
							coroutine = null;
							// A discarded one-shot lets that player draw 2 cards.
							if (discarded.IsOneShot)
							{
								HeroTurnTakerController toDiscard = storedResults.First().HeroTurnTakerController;
								// The 2 cards are drawn by the player whose card was discarded,
								// not by DecisionMaker.
								coroutine = DrawCards(toDiscard, 2, true);
							}
							// A discarded ongoing or equipment lets a hero regain 2 HP.
							else if (discarded.IsOngoing || IsEquipment(discarded))
							{
								// Any hero card may be picked to regain the 2 HP, whichever player
								// made the discard.
								coroutine = SelectAndGainHP(DecisionMaker, 2, false, (Card c) => c.IsHero, 1, null, false);
							}
							if (coroutine != null)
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
						break;
					}
				// Reveal cards from a villain deck and move them to that deck, its trash or its play area.
				case 1:
					{
						List<TurnTakerController> storedVillain = new List<TurnTakerController>();

						// Only villain turn takers that are neither incapacitated nor out of the
						// game are offered. The choice lands in storedVillain.
						IEnumerator coroutine = FindVillainTurnTakerController(DecisionMaker, SelectionType.RevealCardsFromDeck, storedVillain, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
						if (UseUnityCoroutines)
						{
							yield return this.GameController.StartCoroutine(coroutine);
						}
						else
						{
							this.GameController.ExhaustCoroutine(coroutine);
							yield return null;
						}

						// The result is null when nothing was chosen, for example when no villain
						// qualifies, and then no cards are revealed.
						TurnTakerController targetTurnTaker = GetSelectedTurnTakerController(storedVillain);

						if (targetTurnTaker != null)
						{
							TurnTaker villain = targetTurnTaker.TurnTaker;

							List<MoveCardDestination> destinations = new List<MoveCardDestination>();
							// All three destinations belong to the chosen villain, listed as deck,
							// then trash, then play area.
							destinations.Add(new MoveCardDestination(villain.Deck));
							destinations.Add(new MoveCardDestination(villain.Trash));
							destinations.Add(new MoveCardDestination(villain.PlayArea));

							coroutine = RevealCardsFromDeckToMoveToOrderedDestinations(this.HeroTurnTakerController, villain, destinations, true, false);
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
						break;
					}
				// Destroy 1 environment card, or 2 if more than H are in play.
				case 2:
					{
						// The count is taken fresh before each branch. Example with H = 3: with 3
						// environment cards in play, 1 is destroyed, leaving 2, so the next check
						// (2 > 3) fails. With 4 cards in play, this branch is skipped and the one
						// below destroys 2.
						if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsInPlay).Count() <= H)
						{
							IEnumerator destroy = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), 1);
							if (UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(destroy);
							}
							else
							{
								this.GameController.ExhaustCoroutine(destroy);
								yield return null;
							}
						}
						if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsInPlay).Count() > H)
						{
							IEnumerator destroy = SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), 2);
							if (UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(destroy);
							}
							else
							{
								this.GameController.ExhaustCoroutine(destroy);
								yield return null;
							}
						}
						// Sent only when no environment card is left in play after the destroys,
						// including when none were in play to begin with.
						if (FindCardsWhere((Card c) => c.IsEnvironment && c.IsInPlay).Count() == 0)
						{
							IEnumerator message = SendMessage("[i]Stand up and do a funky dance! Really get down with your bad self![/i]", Priority.Medium, null, false);
							if (UseUnityCoroutines)
							{
								yield return this.GameController.StartCoroutine(message);
							}
							else
							{
								this.GameController.ExhaustCoroutine(message);
								yield return null;
							}

						}

						break;
					}
			}


		} //UseIncapacitatedAbility
	} //End GuiseCharacterCardController
}
