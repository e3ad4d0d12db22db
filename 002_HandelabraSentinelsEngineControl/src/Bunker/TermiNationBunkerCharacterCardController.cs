/*
 * Defines a hero character card whose power trades one of its own ongoing or equipment cards for
 * up to three different actions. Its three incapacitated abilities let a player move their whole
 * deck to the trash, cycle two cards, or destroy a hero ongoing or equipment card so that its
 * owner plays their top card. Each step makes a choice, records the result in a list, and carries
 * out the follow-up only when that record shows the choice took effect. All steps are either
 * yielded as coroutines or exhausted in place, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
	public class TermiNationBunkerCharacterCardController : HeroCharacterCardController
	{
		public TermiNationBunkerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					//One player may put all cards from their deck into their Trash
					{
						List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
						IEnumerator e = SelectTurnTaker(DecisionMaker, SelectionType.MoveDeckToTrash, storedResults);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(e);
						}
						else
						{
							base.GameController.ExhaustCoroutine(e);
						}
						SelectTurnTakerDecision selectResult = storedResults.FirstOrDefault();
						if(selectResult != null)
						{
							// Every card in the chosen turn taker's deck moves to their trash in
							// one bulk move, with this hero recorded as responsible.
							e = BulkMoveCards(selectResult.SelectedTurnTaker.Deck.Cards, selectResult.SelectedTurnTaker.Trash, responsibleTurnTaker: DecisionMaker.TurnTaker);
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
				case 1:
					//One player may discard 2 cards. If someone does, they draw 2 cards
					{
						List<SelectTurnTakerDecision> selectTurnTakerDecisions = new List<SelectTurnTakerDecision>();
						List<DiscardCardAction> discardCardActions = new List<DiscardCardAction>();
						IEnumerator discard = SelectHeroToDiscardCards(DecisionMaker, 2, 2, optionalDiscardCard: true, storedResultsTurnTaker: selectTurnTakerDecisions, storedResultsDiscard: discardCardActions);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(discard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(discard);
						}
						// The draw requires exactly two cards actually discarded; discarding
						// fewer, or declining the optional discard, gives no draw.
						if (DidDiscardCards(discardCardActions, 2))
						{
							SelectTurnTakerDecision std = selectTurnTakerDecisions.FirstOrDefault();
							// The draw goes to the turn taker who discarded; it is read from the
							// stored selection and converted to its hero form.
							if (std != null && std.SelectedTurnTaker.IsHero)
							{
								discard = DrawCards(FindHeroTurnTakerController(std.SelectedTurnTaker.ToHero()), 2, true);
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(discard);
								}
								else
								{
									base.GameController.ExhaustCoroutine(discard);
								}
							}
						}
						break;
					}
				case 2:
					//One player may destroy a hero ongoing or equipment card. If someone does,
					// its owner plays from the top of their deck
					{
						List<DestroyCardAction> destroyCardActions = new List<DestroyCardAction>();
						// Any hero's ongoing or equipment card qualifies, not only this hero's.
						IEnumerator e = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (c.IsOngoing || IsEquipment(c))
						, "hero ongoing or equipment"), storedResultsAction: destroyCardActions);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(e);
						}
						else
						{
							base.GameController.ExhaustCoroutine(e);
						}
						DestroyCardAction destroyCardAction = destroyCardActions.FirstOrDefault();
						// The play depends on a completed destroy. The owner is read from the
						// destroyed card, so that card's hero plays from their own deck, with this
						// hero recorded as responsible.
						if(destroyCardAction != null && DidDestroyCard(destroyCardAction))
						{
							e = PlayTopCardOfDeck(FindTurnTakerController(destroyCardAction.CardToDestroy.Card.Owner), false, 2, false, null, null, null, false, DecisionMaker.TurnTaker, false, false, true);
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
			 * Destroy one of your ongoing or equipment cards.
			 * If you do, up to 3 times, you may
			 * - draw a card
			 * - play a card
			 * - use a power
			 */
			List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
			// Only cards owned by this card's owner are offered; if nothing is destroyed, the
			// power ends before any action.
			IEnumerator eDestroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.Owner == Card.Owner && (c.IsOngoing || IsEquipment(c)),
				"of your ongoing or equipment"), storedResultsAction: storedResults);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(eDestroy);
			}
			else
			{
				base.GameController.ExhaustCoroutine(eDestroy);
			}
			if(storedResults.FirstOrDefault() != null && DidDestroyCard(storedResults.FirstOrDefault()))
			{
				// Each flag marks an action already taken, so each of the three actions can be
				// picked at most once across the three rounds.
				bool drewCard = false, playedCard = false, usedPower = false;

				List<SelectFunctionDecision> storedFunction = new List<SelectFunctionDecision>();
				// Builds the message shown when no option can be picked, naming only the actions
				// the engine blocks right now, not those already used. For example, if no power is
				// usable and no card can be drawn, it lists "use a power" and "draw a card" joined
				// with "and".
				Func<string> getNoFunctionString = () =>
				{
					List<string> unavailableOptions = new List<string>();
					if (!GameController.CanUsePowers(DecisionMaker, GetCardSource(), true) || GameController.GetUsablePowersThisTurn(HeroTurnTakerController, true, false, true, true, null).Count() < 1)
					{ unavailableOptions.Add("use a power"); }
					if (!CanPlayCardsFromHand(DecisionMaker))
					{ unavailableOptions.Add("play a card"); }
					if (!CanDrawCards(DecisionMaker))
					{ unavailableOptions.Add("draw a card"); }
					return "Bunker cannot " + unavailableOptions.ToCommaList(useWordAnd: true);
				};

				for (int i = 0; i < 3; i++)
				{
					// The options are rebuilt every round, so their availability reflects the
					// flags set in earlier rounds and the current game state.
					List<Function> options = new List<Function>
						{
                            new Function(DecisionMaker, "Draw a Card", SelectionType.DrawCard,
                                () => DrawCard(DecisionMaker.HeroTurnTaker), !drewCard && CanDrawCards(DecisionMaker)),
							new Function(DecisionMaker, "Play a Card", SelectionType.PlayCard,
                                () => SelectAndPlayCardFromHand(DecisionMaker, false), !playedCard && CanPlayCardsFromHand(DecisionMaker)),
							new Function(DecisionMaker, "Use a Power", SelectionType.UsePower,
                                () => SelectAndUsePower(DecisionMaker, false), !usedPower && GameController.CanUsePowers(DecisionMaker, GetCardSource(), true) && GameController.GetUsablePowersThisTurn(HeroTurnTakerController, true, false, true, true,null).Count() > 0)
						};
					// The no-option message is computed just before each selection, from the state
					// at that moment.
					IEnumerator eFunction = SelectAndPerformFunction(DecisionMaker, options, false, storedFunction, noSelectableFunctionMessage: getNoFunctionString());
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(eFunction);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(eFunction);
                    }
                    Function selection = GetSelectedFunction(storedFunction);
                    // A null selection means the player declined or nothing was available, so the
                    // remaining rounds are skipped.
                    if(selection == null)
					{
						//declined 0 functions
						break;
					}
					// The chosen action is marked as used after it has resolved, so the next round
					// disables it.
					switch (selection.SelectionType)
                    {
                        default:
							{
								//ignore
								break;
							}
                        case SelectionType.DrawCard:
							{
								drewCard = true;
								break;
							}
                        case SelectionType.PlayCard:
							{
								playedCard = true;
								break;
							}
                        case SelectionType.UsePower:
							{
								usedPower = true;
								break;
							}
					}
				}
			}
		}
	}
}
