/*
 * These GameController methods chain player decisions. Most first run SelectHeroTurnTaker to
 * choose a hero, then read the completed choice back from a stored-results list. They then hand
 * that hero's controller to a follow-up action: playing a card, destroying a card, using a power
 * or dealing damage. The others pick a hero character card or a target and attach a
 * damage-changing status effect, redirect damage, pick a number, or report prevented damage. Every
 * nested coroutine runs the same way: with UseUnityCoroutines it is yielded through
 * StartCoroutine, otherwise ExhaustCoroutine runs it to the end and one null is yielded. Each step
 * must finish before its decision list is read.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class GameController
	{
		/// <summary>
		/// The hero picked here, not the caller's hero, becomes the decision maker who plays a card
		/// from their own hand.
		/// </summary>
		public IEnumerator SelectHeroToPlayCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalPlayCard = true, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<PlayCardAction> storedResultsSelectCard = null, bool isPutIntoPlay = false, bool canBeCancelled = true, CardSource cardSource = null)
		{
			// A local list is needed even when the caller passes none, because the chosen turn
			// taker is read back from it after the selection finishes.
			if (storedResultsTurnTaker == null)
			{
				storedResultsTurnTaker = new List<SelectTurnTakerDecision>();
			}
			// The selection type only changes how the hero choice is presented; isPutIntoPlay is
			// also forwarded so the card step matches it.
			SelectionType selectionType = SelectionType.PlayCard;
			if (isPutIntoPlay)
			{
				selectionType = SelectionType.PutIntoPlay;
			}
			IEnumerator selectHeroE = SelectHeroTurnTaker(hero, selectionType, optionalSelectHero, allowAutoDecide, storedResultsTurnTaker, additionalCriteria, null, allowIncapacitatedHeroes: false, null, null, canBeCancelled, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectHeroE);
			}
			else
			{
				ExhaustCoroutine(selectHeroE);
				yield return null;
			}
			// Only a Completed decision counts, and FirstOrDefault takes the earliest. So if the
			// caller's list already held a completed decision, that older choice wins over the new
			// one. With no completed decision turnTaker is null and no card is played.
			TurnTaker turnTaker = storedResultsTurnTaker.Where((SelectTurnTakerDecision d) => d.Completed).Select((SelectTurnTakerDecision d) => d.SelectedTurnTaker).FirstOrDefault();
			if (turnTaker != null)
			{
				HeroTurnTakerController decisionMaker = FindTurnTakerController(turnTaker).ToHero();
				IEnumerator playCard = SelectAndPlayCardFromHand(decisionMaker, optionalPlayCard, storedResultsSelectCard, null, isPutIntoPlay, false, canBeCancelled, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(playCard);
				}
				else
				{
					ExhaustCoroutine(playCard);
					yield return null;
				}
			}
		}

		/// <summary>
		/// cardCriteria is a factory called with the chosen hero only after the selection. This
		/// lets the card filter depend on who was picked. The hero list is not narrowed to heroes
		/// that actually have a matching card.
		/// </summary>
		public IEnumerator SelectHeroToDestroyTheirCard(HeroTurnTakerController hero, Func<HeroTurnTakerController, LinqCardCriteria> cardCriteria, bool optionalSelectHero = false, bool optionalDestroyCard = true, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DestroyCardAction> storedResultsAction = null, CardSource cardSource = null)
		{
			if (storedResultsTurnTaker == null)
			{
				storedResultsTurnTaker = new List<SelectTurnTakerDecision>();
			}
			IEnumerator selectHeroE = SelectHeroTurnTaker(hero, SelectionType.DestroyCard, optionalSelectHero, allowAutoDecide, storedResultsTurnTaker, additionalCriteria, null, allowIncapacitatedHeroes: false, null, null, canBeCancelled: true, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectHeroE);
			}
			else
			{
				ExhaustCoroutine(selectHeroE);
				yield return null;
			}
			TurnTaker turnTaker = storedResultsTurnTaker.Where((SelectTurnTakerDecision d) => d.Completed).Select((SelectTurnTakerDecision d) => d.SelectedTurnTaker).FirstOrDefault();
			if (turnTaker != null)
			{
				HeroTurnTakerController decisionMaker = FindTurnTakerController(turnTaker).ToHero();
				// The selectHeroE variable is reused to hold the destroy coroutine; the selection
				// coroutine is already finished by this point.
				selectHeroE = SelectAndDestroyCard(decisionMaker, cardCriteria(decisionMaker), optionalDestroyCard, storedResultsAction, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(selectHeroE);
				}
				else
				{
					ExhaustCoroutine(selectHeroE);
					yield return null;
				}
			}
		}

		public IEnumerator SelectHeroToUsePower(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalUsePower = false, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, LinqTurnTakerCriteria additionalCriteria = null, bool omitHeroesWithNoUsablePowers = true, bool canBeCancelled = true, CardSource cardSource = null)
		{
			if (storedResults == null)
			{
				storedResults = new List<SelectTurnTakerDecision>();
			}
			// This text becomes the "There are no ..." message SelectHeroTurnTaker sends when
			// nobody qualifies, unless the caller's criteria supply their own description.
			string description = "heroes with powers left to use";
			if (additionalCriteria != null)
			{
				description = additionalCriteria.Description;
			}
			// Computed once, before the decision is built. It is true when at least one hero turn
			// taker can perform a UsePowerAction for this card source.
			bool anyHero = FindTurnTakersWhere((TurnTaker tt) => tt.IsHero && CanPerformAction<UsePowerAction>(FindHeroTurnTakerController(tt.ToHero()), cardSource, canBeCancelled)).Count() > 0;
			// A turn taker must pass additionalCriteria first. If no hero can use a power at all,
			// or omitHeroesWithNoUsablePowers is false, every such turn taker is allowed.
			// Otherwise only heroes with at least one usable power this turn remain. Example: with
			// the omit flag on and anyHero true, a hero with 0 usable powers is dropped. If
			// anyHero is false, that hero stays selectable, so the choice still happens.
			LinqTurnTakerCriteria criteria = new LinqTurnTakerCriteria((TurnTaker t) => (additionalCriteria == null || additionalCriteria.Criteria(t)) ? (!anyHero || !omitHeroesWithNoUsablePowers || (t.IsHero && GetUsablePowersThisTurn(FindHeroTurnTakerController(t.ToHero()), true, false, false, canBeCancelled, null).Count() > 0)) : false, description);
			IEnumerator selectHeroE = SelectHeroTurnTaker(hero, SelectionType.UsePower, optionalSelectHero, allowAutoDecide, storedResults, criteria, null, allowIncapacitatedHeroes: false, null, null, canBeCancelled, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectHeroE);
			}
			else
			{
				ExhaustCoroutine(selectHeroE);
				yield return null;
			}
			TurnTaker selectedTurnTaker = storedResults.Where((SelectTurnTakerDecision d) => d.Completed).Select((SelectTurnTakerDecision d) => d.SelectedTurnTaker).FirstOrDefault();
			if (selectedTurnTaker != null)
			{
				HeroTurnTakerController selectedHero = FindTurnTakerController(selectedTurnTaker).ToHero();
				bool ignoreCardSourceLimitations = false;
				// The check looks for a card controller in the ReplacesTurnTakerController list
				// whose underlying controller is the chosen hero. If one exists, the power choice
				// ignores card-source limitations.
				if (_cardControllerLists[CardControllerListType.ReplacesTurnTakerController].Any((CardController cc) => cc.TurnTakerControllerWithoutReplacements == selectedHero))
				{
					ignoreCardSourceLimitations = true;
				}
				// Exactly one power is used, chosen by the selected hero.
				IEnumerator usePower = SelectAndUsePower(selectedHero, optionalUsePower, null, 1, true, null, false, false, ignoreCardSourceLimitations, canBeCancelled, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(usePower);
				}
				else
				{
					ExhaustCoroutine(usePower);
					yield return null;
				}
				// Once the power step finishes, the limitation this controller placed on the card
				// source is lifted. This is skipped when there is no card source.
				if (cardSource != null)
				{
					cardSource.CardController.RemoveCardSourceLimitation(this);
				}
			}
		}

		/// <summary>
		/// The chosen hero's character card becomes the damage source, and that hero picks one
		/// target to take amount damage of the given type.
		/// </summary>
		public IEnumerator SelectHeroToSelectTargetAndDealDamage(HeroTurnTakerController hero, int amount, DamageType type, bool isIrreducible = false, bool optionalSelectHero = false, bool optionalDealDamage = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, CardSource cardSource = null)
		{
			if (storedResults == null)
			{
				storedResults = new List<SelectTurnTakerDecision>();
			}
			// The inline criteria's description, "active heroes", is what the empty-choice message
			// reports.
			IEnumerator selectHeroE = SelectHeroTurnTaker(hero, SelectionType.DealDamage, optionalSelectHero, allowAutoDecide, storedResults, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"), null, allowIncapacitatedHeroes: false, null, null, canBeCancelled: true, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectHeroE);
			}
			else
			{
				ExhaustCoroutine(selectHeroE);
				yield return null;
			}
			TurnTaker selectedTurnTaker = GetSelectedTurnTaker(storedResults);
			if (selectedTurnTaker != null)
			{
				HeroTurnTakerController selectedHero = FindTurnTakerController(selectedTurnTaker).ToHero();
				// When damage is optional, 0 required targets lets the hero pick none. Otherwise
				// null is passed and SelectAndDealDamage uses its own default.
				int? requiredTargets = null;
				if (optionalDealDamage)
				{
					requiredTargets = 0;
				}
				List<Card> storedCharacter = new List<Card>();
				// The hero's character card is looked up into storedCharacter; only the first
				// entry is used as the damage source.
				selectHeroE = FindCharacterCard(selectedHero, selectedHero.TurnTaker, SelectionType.DealDamage, storedCharacter, true, null, null, null);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(selectHeroE);
				}
				else
				{
					ExhaustCoroutine(selectHeroE);
					yield return null;
				}
				Card characterCard = storedCharacter.FirstOrDefault();
				// Without a character card no damage source can be built, so the method ends
				// without dealing damage.
				if (characterCard != null)
				{
					selectHeroE = SelectTargetsAndDealDamage(selectedHero, new DamageSource(this, characterCard), amount, type, 1, false, requiredTargets, isIrreducible, allowAutoDecide, cardSource: cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(selectHeroE);
					}
					else
					{
						ExhaustCoroutine(selectHeroE);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Unlike the overload that takes a factory, this one only offers heroes that own at least
		/// one in-play card with game text matching cardCriteria. The chosen hero may then destroy
		/// only their own card.
		/// </summary>
		public IEnumerator SelectHeroToDestroyTheirCard(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, bool optionalSelectHero = false, bool optionalDestroyCard = true, List<DestroyCardAction> storedResults = null, LinqTurnTakerCriteria heroCriteria = null, CardSource cardSource = null)
		{
			List<SelectTurnTakerDecision> storedResultsHero = new List<SelectTurnTakerDecision>();
			// The trailing space keeps the description readable. For example, a card source titled
			// T gives "heroes with ... in play for T to destroy"; with no card source the phrase
			// is dropped.
			string source = ((cardSource != null) ? ("for " + cardSource.Card.Title + " ") : "");
			// The caller's heroCriteria is passed into the new criteria together with the
			// ownership check. The description is a lambda, so it is built only when needed.
			LinqTurnTakerCriteria heroCriteriaActual = new LinqTurnTakerCriteria(heroCriteria, (TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame && FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.Owner == tt && cardCriteria.Criteria(c)).Count() > 0, () => "heroes with " + cardCriteria.GetDescription(true) + " in play " + source + "to destroy");
			IEnumerator selectHeroE = SelectHeroTurnTaker(decisionMaker, SelectionType.DestroyCard, optionalSelectHero, allowAutoDecide: false, storedResultsHero, heroCriteriaActual, null, allowIncapacitatedHeroes: false, null, null, canBeCancelled: true, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectHeroE);
			}
			else
			{
				ExhaustCoroutine(selectHeroE);
				yield return null;
			}
			TurnTaker turnTaker = GetSelectedTurnTaker(storedResultsHero);
			if (turnTaker != null && turnTaker.IsHero)
			{
				HeroTurnTaker heroTurnTaker = turnTaker.ToHero();
				HeroTurnTakerController heroTurnTakerController = FindHeroTurnTakerController(heroTurnTaker);
				// The card criteria are narrowed to cards owned by the chosen turn taker, so the
				// destroy choice cannot reach another hero's cards even if they match.
				LinqCardCriteria actualCardCriteria = new LinqCardCriteria(cardCriteria, (Card c) => c.Owner == turnTaker);
				// The chosen hero's controller, not the original decisionMaker, makes the destroy
				// choice.
				selectHeroE = SelectAndDestroyCard(heroTurnTakerController, actualCardCriteria, optionalDestroyCard, storedResults, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(selectHeroE);
				}
				else
				{
					ExhaustCoroutine(selectHeroE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// This is the shared hero picker. Choices are hero turn takers that are not incapacitated
		/// or out of the game (unless allowIncapacitatedHeroes is set) and that also pass
		/// heroCriteria. The decision is added to storedResults before it resolves, so callers find
		/// it even when nothing was selectable.
		/// </summary>
		public IEnumerator SelectHeroTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, bool optional, bool allowAutoDecide, List<SelectTurnTakerDecision> storedResults, LinqTurnTakerCriteria heroCriteria = null, int? numberOfCards = null, bool allowIncapacitatedHeroes = false, GameAction gameAction = null, IEnumerable<DealDamageAction> dealDamageInfo = null, bool canBeCancelled = true, CardSource cardSource = null)
		{
			IEnumerable<TurnTaker> choices = Game.TurnTakers.Where((TurnTaker t) => t.IsHero);
			if (!allowIncapacitatedHeroes)
			{
				choices = choices.Where((TurnTaker t) => !t.IsIncapacitatedOrOutOfGame);
			}
			if (heroCriteria != null)
			{
				choices = choices.Where(heroCriteria.Criteria);
			}
			SelectTurnTakerDecision selectTurnTaker = new SelectTurnTakerDecision(this, hero, choices, selectionType, optional, allowAutoDecide, numberOfCards, gameAction, dealDamageInfo, null, cardSource);
			if (storedResults != null)
			{
				storedResults.Add(selectTurnTaker);
			}
			// The filtered choices are copied to a list once, so the count checks and First see
			// the same snapshot and the criteria lambdas are not run again.
			List<TurnTaker> decisionChoices = selectTurnTaker.Choices.ToList();
			// With no choices, nothing is selected. A message is sent only when the criteria carry
			// a description, for example "There are no heroes with powers left to use."
			if (decisionChoices.Count() == 0)
			{
				if (heroCriteria != null && heroCriteria.Description != null)
				{
					string message = "There are no " + heroCriteria.Description + ".";
					IEnumerator coroutine = SendMessageAction(message, Priority.Medium, cardSource, null, showCardSource: true);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(coroutine);
					}
					else
					{
						ExhaustCoroutine(coroutine);
						yield return null;
					}
				}
			}
			else if (decisionChoices.Count() == 1 && !optional)
			{
				// With exactly one choice and a mandatory selection, that hero is assigned
				// directly and the player is not prompted.
				selectTurnTaker.SelectedTurnTaker = decisionChoices.First();
			}
			else
			{
				IEnumerator decideE = MakeDecisionAction(selectTurnTaker, canBeCancelled);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(decideE);
				}
				else
				{
					ExhaustCoroutine(decideE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Makes one target decision over the given targets, with the damage the chosen target would
		/// take (for the preview), and stores it; nothing else is done with the selected target.
		/// </summary>
		public IEnumerator SelectTargetAndStoreResults(HeroTurnTakerController hero, IEnumerable<Card> targets, List<SelectTargetDecision> storedResults, bool optional, bool allowAutoDecide, Func<Card, bool> additionalCriteria, Card damageSource, Func<Card, int?> dynamicAmount, DamageType? damageType, bool isIrreducible, Func<Card, int?> dynamicNumberOfTimes, GameAction gameAction, IEnumerable<DealDamageAction> followUpDamageInformation, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation, Func<string> extraInfo, SelectionType selectionType, CardSource cardSource)
		{
			// With no damage source card, the decision has no damage source for its preview.
			DamageSource source = damageSource != null ? new DamageSource(this, damageSource) : null;
			SelectTargetDecision decision = new SelectTargetDecision(this, hero, targets, optional, allowAutoDecide, additionalCriteria, source, dynamicAmount, damageType, isIrreducible, dynamicNumberOfTimes, gameAction, followUpDamageInformation, dynamicFollowUpDamageInformation, false, null, extraInfo, selectionType, null, null, cardSource);
			if (storedResults != null)
			{
				storedResults.Add(decision);
			}
			// The action is DoNothing; callers read the selected card from the stored decision
			// afterwards.
			IEnumerator selectTargetE = SelectCardAndDoAction(decision, (SelectCardDecision d) => DoNothing());
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectTargetE);
			}
			else
			{
				ExhaustCoroutine(selectTargetE);
				yield return null;
			}
		}

		/// <summary>
		/// Any target in play may be chosen, and the choice is mandatory. The resulting status
		/// effect raises damage dealt by that target.
		/// </summary>
		public IEnumerator SelectTargetAndIncreaseNextDamage(HeroTurnTakerController hero, int amountToIncrease, int numberOfUses = 1, LinqCardCriteria additionalCriteria = null, CardSource cardSource = null)
		{
			List<SelectTargetDecision> storedResults = new List<SelectTargetDecision>();
			// An empty criteria object is supplied so its Criteria delegate can always be passed
			// on.
			if (additionalCriteria == null)
			{
				additionalCriteria = new LinqCardCriteria();
			}
			IEnumerator selectTargetE = SelectTargetAndStoreResults(hero, FindTargetsInPlay(), storedResults, optional: false, allowAutoDecide: false, additionalCriteria.Criteria, null, null, null, false, null, null, null, null, null, SelectionType.SelectTargetFriendly, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectTargetE);
			}
			else
			{
				ExhaustCoroutine(selectTargetE);
				yield return null;
			}
			SelectTargetDecision selectTarget = storedResults.FirstOrDefault();
			if (selectTarget != null && selectTarget.SelectedCard != null)
			{
				IncreaseDamageStatusEffect increaseDamageStatusEffect = new IncreaseDamageStatusEffect(amountToIncrease);
				// cardSource is dereferenced here, so it must be non-null whenever a target is
				// selected.
				increaseDamageStatusEffect.Identifier = "IncreaseNextDamageDealtBy" + selectTarget.SelectedCard + "ThanksTo" + cardSource.Card.Identifier;
				// Restricting the source to the selected card means only damage that card deals is
				// increased, for numberOfUses instances (default 1).
				increaseDamageStatusEffect.SourceCriteria.IsSpecificCard = selectTarget.SelectedCard;
				increaseDamageStatusEffect.NumberOfUses = numberOfUses;
				selectTargetE = AddStatusEffect(increaseDamageStatusEffect, true, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(selectTargetE);
				}
				else
				{
					ExhaustCoroutine(selectTargetE);
					yield return null;
				}
			}
		}

		public IEnumerator SelectHeroAndIncreaseNextDamageDealt(HeroTurnTakerController hero, int amountToIncrease, int numberOfUses = 1, LinqTurnTakerCriteria additionalCriteria = null, CardSource cardSource = null)
		{
			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
			// This picks a hero character card in play rather than a hero turn taker, and
			// incapacitated heroes are excluded.
			IEnumerator selectCharacterCard = SelectHeroCharacterCard(hero, SelectionType.IncreaseDamage, storedResults, optional: false, includeIncapacitated: false, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectCharacterCard);
			}
			else
			{
				ExhaustCoroutine(selectCharacterCard);
				yield return null;
			}
			SelectCardDecision selectCard = storedResults.FirstOrDefault();
			if (selectCard != null && selectCard.SelectedCard != null)
			{
				Card characterCard = selectCard.SelectedCard;
				if (characterCard != null)
				{
					IncreaseDamageStatusEffect increaseDamageStatusEffect = new IncreaseDamageStatusEffect(amountToIncrease);
					// The identifier combines the chosen card's and the source card's identifiers;
					// cardSource must be non-null when a card is selected.
					increaseDamageStatusEffect.Identifier = "IncreaseNextDamageDealtBy" + characterCard.Identifier + "ThanksTo" + cardSource.Card.Identifier;
					increaseDamageStatusEffect.SourceCriteria.IsSpecificCard = characterCard;
					increaseDamageStatusEffect.NumberOfUses = numberOfUses;
					selectCharacterCard = AddStatusEffect(increaseDamageStatusEffect, true, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(selectCharacterCard);
					}
					else
					{
						ExhaustCoroutine(selectCharacterCard);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Candidates are hero character cards in play, minus incapacitated ones unless
		/// includeIncapacitated is set. The decision is stored through SelectCardAndStoreResults.
		/// </summary>
		public IEnumerator SelectHeroCharacterCard(HeroTurnTakerController hero, SelectionType selectionType, List<SelectCardDecision> storedResults, bool optional = false, bool includeIncapacitated = false, CardSource cardSource = null)
		{
			IEnumerable<Card> selectableCharacterCards = FindCardsWhere((Card c) => c.IsHeroCharacterCard && c.IsInPlay);
			if (!includeIncapacitated)
			{
				selectableCharacterCards = selectableCharacterCards.Where((Card c) => !c.IsIncapacitated);
			}
			IEnumerator selectCardE = SelectCardAndStoreResults(hero, selectionType, selectableCharacterCards, storedResults, optional, false, null, null, null, null, null, false, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectCardE);
			}
			else
			{
				ExhaustCoroutine(selectCardE);
				yield return null;
			}
		}

		/// <summary>
		/// This mirrors the damage-increase variant, except the chosen card is matched as the
		/// damage target. Damage it takes is reduced, and no identifier is set.
		/// </summary>
		public IEnumerator SelectHeroAndReduceNextDamageTaken(HeroTurnTakerController hero, int amountToReduce, int numberOfUses = 1, LinqTurnTakerCriteria additionalCriteria = null, CardSource cardSource = null)
		{
			List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
			IEnumerator selectCharacterCard = SelectHeroCharacterCard(hero, SelectionType.ReduceDamageTaken, storedResults, optional: false, includeIncapacitated: false, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectCharacterCard);
			}
			else
			{
				ExhaustCoroutine(selectCharacterCard);
				yield return null;
			}
			SelectCardDecision selectCard = storedResults.FirstOrDefault();
			if (selectCard != null && selectCard.SelectedCard != null)
			{
				Card characterCard = selectCard.SelectedCard;
				if (characterCard != null)
				{
					ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(amountToReduce);
					reduceDamageStatusEffect.TargetCriteria.IsSpecificCard = characterCard;
					reduceDamageStatusEffect.NumberOfUses = numberOfUses;
					selectCharacterCard = AddStatusEffect(reduceDamageStatusEffect, true, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(selectCharacterCard);
					}
					else
					{
						ExhaustCoroutine(selectCharacterCard);
						yield return null;
					}
				}
			}
		}

		public IEnumerator SelectNumber(HeroTurnTakerController hero, SelectionType selectionType, int min, int max, bool optional, bool allowAutoDecide, Func<int, bool> additionalCriteria, List<SelectNumberDecision> storedResults, CardSource cardSource)
		{
			// The decision covers min to max, filtered by additionalCriteria. It is always made
			// cancellable, because true is passed to MakeDecisionAction.
			SelectNumberDecision selectNumberDecision = new SelectNumberDecision(this, hero, selectionType, min, max, optional, allowAutoDecide, additionalCriteria, cardSource);
			if (storedResults != null)
			{
				storedResults.Add(selectNumberDecision);
			}
			IEnumerator decideE = MakeDecisionAction(selectNumberDecision, true);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(decideE);
				yield break;
			}
			ExhaustCoroutine(decideE);
			yield return null;
		}

		public IEnumerator SelectTargetAndRedirectDamage(HeroTurnTakerController hero, Func<Card, bool> criteria, DealDamageAction dealDamageAction, bool optional = false, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
		{
			// Damage that cannot be redirected only produces a message. The method stops before
			// any decision is created or stored.
			if (!dealDamageAction.IsRedirectable)
			{
				IEnumerator sendMessage = SendMessageAction("Damage from " + dealDamageAction.DamageSource.TitleOrName + " is not redirectable.", Priority.Medium, cardSource, null, showCardSource: false);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(sendMessage);
					yield break;
				}
				ExhaustCoroutine(sendMessage);
				yield return null;
				yield break;
			}
			// Any targetable card except the damage's current target is a candidate; criteria,
			// when given, narrows this further.
			IEnumerable<Card> choices = FindCardsWhere((Card card) => IsTargetable(card) && card != dealDamageAction.Target);
			if (criteria != null)
			{
				choices = choices.Where(criteria);
			}
			// The damage action is attached to the decision so the choice is made with that
			// pending damage in view.
			SelectCardDecision selectCard = new SelectCardDecision(this, hero, SelectionType.RedirectDamage, choices, optional, allowAutoDecide: false, null, dealDamageAction, null, null, null, false, true, cardSource);
			if (storedResults != null)
			{
				storedResults.Add(selectCard);
			}
			// Once a card is selected, the damage is redirected to it, crediting cardSource.
			IEnumerator selectE = SelectCardAndDoAction(selectCard, (SelectCardDecision d) => RedirectDamage(dealDamageAction, d.SelectedCard, cardSource), true);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectE);
			}
			else
			{
				ExhaustCoroutine(selectE);
				yield return null;
			}
		}

		/// <summary>
		/// Reports that damage was prevented and informs the status effect manager, crediting the
		/// card in preventingCardSource.
		/// </summary>
		public IEnumerator ShowPreventDealingDamageMessage(CardSource preventingCardSource, DamageSource source, CardSource cardSource = null)
		{
			string message = string.Format("{0} prevented {1} from dealing damage.", preventingCardSource.Card.Title, source.TitleOrName);
			// When the source is a card that is out of the game or incapacitated, the message
			// blames that state instead; out of the game takes precedence and reads "removed from
			// the game".
			if (source.IsCard && source.Card.IsIncapacitatedOrOutOfGame)
			{
				string state = (source.Card.IsOutOfGame ? "removed from the game" : "incapacitated");
				message = $"{source.TitleOrName} cannot deal damage due to being {state}.";
			}
			// The status effect manager is told before the message is sent; preventingCardSource
			// must be non-null because its Card is read above.
			StatusEffectManager.InformDamageWasPrevented(preventingCardSource);
			// The preventing card is attached to the message so it can be shown alongside the
			// text.
			IEnumerator coroutine = SendMessageAction(message, Priority.Medium, cardSource, new Card[1] { preventingCardSource.Card }, showCardSource: true);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(coroutine);
				yield break;
			}
			ExhaustCoroutine(coroutine);
			yield return null;
		}
	}
}
