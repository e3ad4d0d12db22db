/*
 * Gives card logic a set of coroutine methods for asking players to decide things and for carrying
 * out actions such as discarding, playing, destroying, drawing, using powers, choosing numbers and
 * dealing damage. Most methods forward their arguments to the matching GameController method, add
 * this card's CardSource, and then run the returned coroutine in one of two ways, chosen by
 * UseUnityCoroutines. SelectHeroToUsePowerAndModifyIfDealsDamage works differently: it sets up a
 * chain of temporary triggers. The decision trigger adds a use-power trigger, which adds damage
 * and status-effect triggers, and all of them share the temporary trigger list and temporary
 * variables until the method clears them at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller {
	public partial class CardController {
		/// <summary>
		/// Asks the hero a yes/no question about discarding one given card, and discards it only if
		/// the answer is yes. The decision is added to storedResults and is also passed to the
		/// discard as its decision source, so the discard is linked to the choice that caused it.
		/// </summary>
		public IEnumerator MakeYesNoDiscardCardDecision(HeroTurnTakerController hero, SelectionType type, Card cardToDiscard, List<YesNoDecision> storedResults = null)
		{
			var decision = new YesNoCardDecision(GameController, hero, type, cardToDiscard, null);
			var decisionSources = new List<IDecision>();

			// If no list is supplied, a local one is created so that Add below works; in that case
			// the caller cannot read the decision afterwards.
			if (storedResults == null)
			{
				storedResults = new List<YesNoDecision>();
			}
			storedResults.Add(decision);
			// decisionSources holds only this decision and is given to DiscardCard below.
			decisionSources.Add(decision);

			// Make a decision to discard or not
			IEnumerator makeDecisionE = this.GameController.MakeDecisionAction(decision, true);
			// This pattern repeats in every method. With Unity coroutines the work is handed to
			// the scheduler and can run over several frames. Otherwise ExhaustCoroutine runs it to
			// completion right away, and the method then yields a single null step.
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(makeDecisionE);
			else
			{
				this.GameController.ExhaustCoroutine(makeDecisionE);
				yield return null;
			}

			// A "no" answer, or any answer DidPlayerAnswerYes does not count as yes, leaves the
			// card where it is and skips the discard.
			if (DidPlayerAnswerYes(decision))
			{
				// Discard the card
				IEnumerator discardCardE = this.DiscardCard(hero, cardToDiscard, decisionSources);
				if (UseUnityCoroutines)
					yield return this.GameController.StartCoroutine(discardCardE);
				else
				{
					this.GameController.ExhaustCoroutine(discardCardE);
					yield return null;
				}
			}
			yield return null;
			yield break;
		}

		/// <summary>
		/// Select and destroy a card matching criteria.
		/// </summary>
		public IEnumerator SelectAndDestroyCard(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, bool optional = false, List<DestroyCardAction> storedResultsAction = null)
		{
			// The optional flag and the results list are passed through unchanged, and
			// GetCardSource marks this card as the cause of the destruction.
			IEnumerator selectAndDestroy = this.GameController.SelectAndDestroyCard(hero, cardCriteria, optional, storedResultsAction, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectAndDestroy);
			else
			{
				this.GameController.ExhaustCoroutine(selectAndDestroy);
				yield return null;
			}
		}

		/// <summary>
		/// Plays a single card from hand and is optional by default. In contrast, the multi-card
		/// version below defaults to mandatory with requiredDecisions of 0.
		/// </summary>
		public IEnumerator SelectAndPlayCardFromHand(HeroTurnTakerController heroController, bool optional = true, List<PlayCardAction> storedResults = null, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, bool associateCardSource = false, bool canBeCancelled = true)
		{
			IEnumerator selectAndPlay = this.GameController.SelectAndPlayCardFromHand(heroController, optional, storedResults, cardCriteria, isPutIntoPlay, associateCardSource, canBeCancelled, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectAndPlay);
			else
			{
				this.GameController.ExhaustCoroutine(selectAndPlay);
				yield return null;
			}

		}
		public IEnumerator SelectAndPlayCardsFromHand(HeroTurnTakerController heroController, int numberOfCards, bool optional = false, int? requiredDecisions = 0, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, List<PlayCardAction> storedResults = null)
		{
			// The trailing null fills a GameController parameter that this wrapper does not
			// expose.
			IEnumerator selectAndPlay = this.GameController.SelectAndPlayCardsFromHand(heroController, numberOfCards, optional, requiredDecisions, cardCriteria, isPutIntoPlay, storedResults, this.GetCardSource(), null);
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectAndPlay);
			else
			{
				this.GameController.ExhaustCoroutine(selectAndPlay);
				yield return null;
			}
		}
		/// <summary>
		/// The deciding player is this controller's DecisionMaker, not a parameter. The remaining
		/// options, including playBottomInstead, go straight to GameController.PlayTopCard.
		/// </summary>
		public IEnumerator PlayTopCardOfDeck(TurnTakerController ttc, bool optional = false, int numberOfCards = 1, bool upTo = false, List<Card> playedCards = null, List<bool> isLimitedAndInPlay = null, List<bool> optionalAnswerWasYes = null, bool isPutIntoPlay = false, TurnTaker responsibleTurnTaker = null, bool playBottomInstead = false, bool playAnotherIfLimitedAndInPlay = false, bool showMessage = false)
		{
			IEnumerator e = this.GameController.PlayTopCard(this.DecisionMaker, ttc, optional, numberOfCards, upTo, playedCards, isLimitedAndInPlay, optionalAnswerWasYes, isPutIntoPlay, responsibleTurnTaker, playBottomInstead, playAnotherIfLimitedAndInPlay, showMessage, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}

		public IEnumerator PlayBottomCardOfDeck(HeroTurnTakerController decisionMaker, TurnTakerController ttc, bool optional = false, int numberOfCards = 1, bool upTo = false, List<Card> playedCards = null, List<bool> isLimitedAndInPlay = null, List<bool> optionalAnswerWasYes = null, bool isPutIntoPlay = false, TurnTaker responsibleTurnTaker = null, bool showMessage = false)
		{
			// Reuses PlayTopCard, forcing playBottomInstead to true and
			// playAnotherIfLimitedAndInPlay to false. Unlike PlayTopCardOfDeck, the decision maker
			// is given explicitly.
			IEnumerator e = this.GameController.PlayTopCard(decisionMaker, ttc, optional, numberOfCards, upTo, playedCards, isLimitedAndInPlay, optionalAnswerWasYes, isPutIntoPlay, responsibleTurnTaker, playBottomInstead: true, playAnotherIfLimitedAndInPlay: false, showMessage, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator PlayTopCardOfLocation(TurnTakerController ttc, Location location, bool optional = false, int numberOfCards = 1, int? requiredNumberOfCards = null, bool isPutIntoPlay = false, TurnTaker responsibleTurnTaker = null)
		{
			// Plays from an arbitrary Location rather than from ttc's deck. requiredNumberOfCards
			// can set a minimum that differs from numberOfCards.
			IEnumerator e = this.GameController.PlayTopCardOfLocation(ttc, location, optional, numberOfCards, requiredNumberOfCards, isPutIntoPlay, responsibleTurnTaker, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectCard(HeroTurnTakerController hero, SelectionType selectionType, IEnumerable<Card> choices, List<SelectCardDecision> storedResults, bool optional = false, bool allowAutoDecide = false, bool maintainCardOrder = false)
		{
			// This overload chooses from an explicit list of cards; maintainCardOrder is forwarded
			// so the choices can be shown in the given order. The nulls fill GameController
			// options this wrapper does not expose.
			IEnumerator selectE = this.GameController.SelectCardAndStoreResults(hero, selectionType, choices, storedResults, optional, allowAutoDecide, null, null, null, null, null, maintainCardOrder, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectE);
			else
			{
				this.GameController.ExhaustCoroutine(selectE);
				yield return null;
			}
		}
		public IEnumerator SelectCard(HeroTurnTakerController hero, SelectionType selectionType, LinqCardCriteria cardCriteria, List<SelectCardDecision> storedResults, bool optional = false, GameAction gameAction = null)
		{
			// This overload chooses by criteria instead of a list, always passes false for
			// auto-deciding, and forwards gameAction so the decision can refer to a pending
			// action.
			IEnumerator selectE = this.GameController.SelectCardAndStoreResults(hero, selectionType, cardCriteria, storedResults, optional, false, gameAction, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectE);
			else
			{
				this.GameController.ExhaustCoroutine(selectE);
				yield return null;
			}
		}
		public IEnumerator SelectCards(HeroTurnTakerController hero, SelectionType selectionType, Func<Card, bool> criteria, int numberOfCards, List<SelectCardsDecision> storedResults, bool optional = false, int? requiredDecisions = null, bool eliminateOptions = true, bool allowAutoDecide = false, bool allAtOnce = false, Func<int> dynamicNumberOfCards = null)
		{
			// When dynamicNumberOfCards is given, it is forwarded with the fixed numberOfCards, so
			// GameController can use a count that changes while selecting; eliminateOptions and
			// allAtOnce are passed through unchanged.
			IEnumerator selectE = this.GameController.SelectCardsAndStoreResults(hero, selectionType, criteria, numberOfCards, storedResults, optional, requiredDecisions, eliminateOptions, allowAutoDecide, allAtOnce, dynamicNumberOfCards, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(selectE);
			else
			{
				this.GameController.ExhaustCoroutine(selectE);
				yield return null;
			}

		}
		public IEnumerator SelectHeroToDiscardCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDiscardCard = true, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalHeroCriteria = null, Func<Card,bool> additionalCardCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null, GameAction gameAction = null, SelectionType selectionType = SelectionType.DiscardCard)
		{
			// optionalSelectHero covers choosing the hero, while optionalDiscardCard covers that
			// hero's discard. additionalCardCriteria restricts which cards in hand may be
			// discarded.
			IEnumerator e = this.GameController.SelectHeroToDiscardCard(hero, optionalSelectHero, optionalDiscardCard, allowAutoDecide, additionalHeroCriteria, additionalCardCriteria, storedResultsTurnTaker, storedResultsDiscard, gameAction, selectionType, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectHeroToDiscardCards(HeroTurnTakerController hero, int minNumberOfCards, int? maxNumberOfCards, bool optionalDiscardCard = false, bool optionalSelectHero = false, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalHeroCriteria = null, Func<Card,bool> additionalCardCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null)
		{
			// This method declares optionalDiscardCard before optionalSelectHero but forwards them
			// in the reverse order, so positional callers must follow this method's order. Its
			// defaults also differ from SelectHeroToDiscardCard: the discard is mandatory here
			// unless stated otherwise.
			IEnumerator e = this.GameController.SelectHeroToDiscardCards(hero, minNumberOfCards, maxNumberOfCards, optionalSelectHero, optionalDiscardCard, allowAutoDecide, additionalHeroCriteria, additionalCardCriteria, storedResultsTurnTaker, storedResultsDiscard, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		/// <summary>
		/// Unlike the other hero-selection wrappers, the hero filter here is a plain
		/// Func&lt;TurnTaker,bool&gt; rather than a LinqTurnTakerCriteria.
		/// </summary>
		public IEnumerator SelectHeroToDiscardTheirHand(HeroTurnTakerController decisionMaker, bool optionalSelectHero = false, bool optionalDiscardCard = true, bool allowAutoDecide = false, Func<TurnTaker,bool> additionalHeroCriteria = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsCards = null)
		{
			IEnumerator e = this.GameController.SelectHeroToDiscardTheirHand(decisionMaker, optionalSelectHero, optionalDiscardCard, allowAutoDecide, additionalHeroCriteria, storedResultsTurnTaker, storedResultsCards, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
			// Yields one more empty step after the discard coroutine has finished, on both paths.
			yield return null;

		}
		public IEnumerator SelectHeroToDrawCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDrawCard = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, int? numberOfCards = null, LinqTurnTakerCriteria additionalCriteria = null)
		{
			// additionalCriteria is forwarded before numberOfCards, the reverse of this method's
			// own parameter order.
			IEnumerator e = this.GameController.SelectHeroToDrawCard(hero, optionalSelectHero, optionalDrawCard, allowAutoDecide, storedResults, additionalCriteria, numberOfCards, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectHeroToDrawCards(HeroTurnTakerController hero, int amount = 2, bool optionalSelectHero = false, bool optionalDrawCards = true, int? requiredDecisions = null, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, LinqTurnTakerCriteria additionalCriteria = null, Func<bool> stopCondition = null, List<DrawCardAction> storedDrawResults = null)
		{
			// Draws two cards by default. stopCondition is forwarded so GameController can end the
			// drawing early, and storedDrawResults collects each DrawCardAction.
			IEnumerator e = this.GameController.SelectHeroToDrawCards(hero, amount, optionalSelectHero, optionalDrawCards, requiredDecisions, allowAutoDecide, storedResults, additionalCriteria, stopCondition, storedDrawResults, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		/// <summary>
		/// Try to play a card from a hero's hand.
		/// </summary>
		/// <param name="optionalSelectHero">Whether or not this is optional.</param>
		/// <param name="optionalPlayCard">True means optional, false is mandatory if any legal play exists.</param>
		public IEnumerator SelectHeroToPlayCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalPlayCard = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<PlayCardAction> storedResultsSelectCard = null, LinqTurnTakerCriteria heroCriteria = null, bool isPutIntoPlay = false, bool canBeCancelled = true)
		{
			// Captured once so the criteria lambdas below and the GameController call all use the
			// same CardSource.
			CardSource source = this.GetCardSource();
			// A hero is eligible only if it has cards in hand and may perform a PlayCardAction.
			// When isPutIntoPlay is true the play-permission check is skipped, but a hero with an
			// empty hand is still excluded.
			LinqTurnTakerCriteria fullCriteria = new LinqTurnTakerCriteria((TurnTaker t) => t.IsHero && (this.GameController.CanPerformAction<PlayCardAction>(this.FindTurnTakerController(t), source) || isPutIntoPlay) && t.ToHero().HasCardsInHand);

			// A caller's heroCriteria is combined with the base conditions using AND, and its
			// Description is kept for the selection prompt. Without heroCriteria, the base
			// criteria carry no description.
			if (heroCriteria != null)
			{
				fullCriteria = new LinqTurnTakerCriteria((TurnTaker t) => t.IsHero && (this.GameController.CanPerformAction<PlayCardAction>(this.FindTurnTakerController(t), source) || isPutIntoPlay) && t.ToHero().HasCardsInHand && heroCriteria.Criteria(t), heroCriteria.Description);
			}

			IEnumerator e = this.GameController.SelectHeroToPlayCard(hero, optionalSelectHero, optionalPlayCard, allowAutoDecide, fullCriteria, storedResultsTurnTaker, storedResultsSelectCard, isPutIntoPlay, canBeCancelled, source);
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		/// <summary>
		/// Try to use a power from a source controlled by the decision maker.
		/// </summary>
		/// <param name="optionalSelectHero">Whether or not this is optional.</param>
		/// <param name="optionalUsePower">True means optional, false is mandatory if any legal power exists.</param>
		public IEnumerator SelectHeroToUsePower(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalUsePower = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, LinqTurnTakerCriteria additionalCriteria = null, bool omitHeroesWithNoUsablePowers = true, bool canBeCancelled = true)
		{
			// omitHeroesWithNoUsablePowers and canBeCancelled are forwarded as given, along with
			// this card as the source.
			IEnumerator e = this.GameController.SelectHeroToUsePower(hero, optionalSelectHero, optionalUsePower, allowAutoDecide, storedResults, additionalCriteria, omitHeroesWithNoUsablePowers, canBeCancelled, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		/// <summary>
		/// Will allow a hero to use a power, and will modify the damage the power deals by increaseDamageAmount and/or makes the damage irreducible if makeDamageIrreducible is true. <para/>
		/// Passing in a null value for increaseDamageAmount will just skip that part, as will a false value for makeDamageIrreducible
		/// </summary>
		protected IEnumerator SelectHeroToUsePowerAndModifyIfDealsDamage(HeroTurnTakerController decisionMaker, Func<Func<DealDamageAction, bool>, ITrigger> addDealDamageTrigger, int? increaseDamageAmount = null, bool makeDamageIrreducible = false, LinqTurnTakerCriteria additionalCriteria = null)
		{
			// Trigger to modify the damage dealt
			AddToTemporaryTriggerList(AddTrigger((MakeDecisionAction d) => { return (d.Decision is UsePowerDecision) && d.Decision.CardSource.CardController == this; },
				(MakeDecisionAction md) => ModifyDamageForTurnTakerResponse(md, addDealDamageTrigger, increaseDamageAmount, makeDamageIrreducible), new TriggerType[] { TriggerType.Hidden }, TriggerTiming.After, orderMatters: false));

			// Choose a hero to use a power
			IEnumerator coroutine = SelectHeroToUsePower(decisionMaker, optionalSelectHero: false, optionalUsePower: true, allowAutoDecide: false, storedResults: null, additionalCriteria: additionalCriteria, omitHeroesWithNoUsablePowers: true, canBeCancelled: true);
			// The decision trigger added above fires after any UsePowerDecision whose CardSource
			// is this controller, which is the decision raised by the SelectHeroToUsePower call,
			// so the trigger chain runs while this coroutine runs.
			if (UseUnityCoroutines)
				yield return GameController.StartCoroutine(coroutine);
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}

			// Clears whatever temporary triggers remain, typically the damage and status-effect
			// triggers, once the power has resolved. Without this, later powers from the same turn
			// taker would keep being modified.
			RemoveTemporaryTriggers();
			RemoveTemporaryVariables();
		}

		/// <summary>
		/// Runs after the use-power decision. It first clears the temporary trigger list, which
		/// still holds the decision trigger, and then records the decision's DecisionMaker in a
		/// temporary variable as the turn taker to watch.
		/// </summary>
		private IEnumerator ModifyDamageForTurnTakerResponse(MakeDecisionAction action, Func<Func<DealDamageAction, bool>, ITrigger> addDealDamageTrigger, int? increaseDamageAmount = null, bool makeDamageIrreducible = false)
		{
			// Clear any triggers that may have been added before
			RemoveTemporaryTriggers();

			// Check which turn taker was selected
			TurnTaker ttSelected = (TurnTaker)AddTemporaryVariable("SelectedTurnTakerForDealDamageModification", ((UsePowerDecision)action.Decision).DecisionMaker);

			// Add a trigger to modify the damage of a specific power used by that turn taker
			AddToTemporaryTriggerList(AddTrigger((UsePowerAction p) => p.Power.TurnTakerController.TurnTaker == ttSelected,
				(UsePowerAction p) => ModifyDamageFromPowerResponse(p, addDealDamageTrigger, increaseDamageAmount, makeDamageIrreducible), TriggerType.Hidden, TriggerTiming.Before));

			// Only registers triggers; it performs no game action of its own.
			yield return null;
		}

		/// <summary>
		/// Runs before the selected turn taker's power resolves. It clears the use-power trigger,
		/// then records which CardController owns the power: the contributing card source's
		/// controller when the power is a contribution, otherwise the power's own controller.
		/// </summary>
		private IEnumerator ModifyDamageFromPowerResponse(UsePowerAction power, Func<Func<DealDamageAction, bool>, ITrigger> addDealDamageTrigger, int? increaseDamageAmount = null, bool makeDamageIrreducible = false)
		{
			// Clear any triggers that may have been added before
			RemoveTemporaryTriggers();

			// Check which CardController the power came from (so we only increase from that card controller's powers)
			CardController powerCardController = (CardController)AddTemporaryVariable("SelectedPowerCardControllerForDealDamageModification", power.Power.IsContributionFromCardSource ? power.Power.CardSource.CardController : power.Power.CardController);

			// Matches damage only when its PowerSource is exactly this Power and it comes from
			// powerCardController, either directly or through an associated card source. Damage
			// this controller has already modified is rejected, so for example a power dealing 2
			// damage to two targets gets the modification once per DealDamageAction.
			Func<DealDamageAction, bool> damageFilter = (dd) =>
			{
				if(dd.CardSource.PowerSource != null && dd.CardSource.PowerSource == power.Power)
				{
					if(dd.CardSource.CardController == powerCardController || dd.CardSource.AssociatedCardSources.Any((cs) => cs.CardController == powerCardController))
					{
						// Returns true only if none of the damage's modifiers came from this
						// controller.
						return !dd.DamageModifiers.Select((md) => md.CardSource.CardController).Contains(this);
					}
				}
				return false;
			};

			// Create the trigger that modifies the damage dealt by the power
			AddToTemporaryTriggerList(addDealDamageTrigger(damageFilter));

			// Create a trigger to increase the amount of damage dealt from a status effect
			if (increaseDamageAmount != null)
			{
				// Covers damage dealt later by status effects that this power creates, because
				// that damage does not pass through the immediate damage filter. The cast is valid
				// because the value was just checked for null.
				AddToTemporaryTriggerList(AddTrigger((AddStatusEffectAction se) => se.StatusEffect.DoesDealDamage && se.CardSource.PowerSource != null && se.CardSource.PowerSource == power.Power,
					(AddStatusEffectAction se) => IncreaseDamageFromEffectResponse(se, (int)increaseDamageAmount, power.Power), TriggerType.Hidden, TriggerTiming.Before));
			}

			// Create a trigger to make damage dealt from a status effect irreducible
			if (makeDamageIrreducible)
			{
				// Uses the same status-effect filter as the increase trigger above, but makes the
				// later damage irreducible instead of larger.
				AddToTemporaryTriggerList(AddTrigger((AddStatusEffectAction se) => se.StatusEffect.DoesDealDamage && se.CardSource.PowerSource != null && se.CardSource.PowerSource == power.Power,
					(AddStatusEffectAction se) => MakeDamageFromEffectIrreducibleResponse(se, power.Power), TriggerType.Hidden, TriggerTiming.Before));
			}

			// Only registers triggers; it performs no game action of its own.
			yield return null;
		}

		/// <summary>
		/// Adds an IncreaseDamageStatusEffect limited by StatusEffectCriteria to the damage-dealing
		/// status effect just created. For example, with an increase of 1, an effect that deals 2
		/// damage later deals 3.
		/// </summary>
		private IEnumerator IncreaseDamageFromEffectResponse(AddStatusEffectAction se, int increaseAmount, Power power)
		{
			IncreaseDamageStatusEffect increaseDamageStatusEffect = new IncreaseDamageStatusEffect(increaseAmount);
			increaseDamageStatusEffect.StatusEffectCriteria.Effect = se.StatusEffect;
			// When the power or its controller is null, CardWithPower is left unset and only the
			// Effect criterion applies.
			if (power != null && power.CardController != null)
			{
				increaseDamageStatusEffect.StatusEffectCriteria.CardWithPower = power.CardController.Card;
			}
			IEnumerator addIncreasedDamageE = AddStatusEffect(increaseDamageStatusEffect);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(addIncreasedDamageE);
			}
			else
			{
				GameController.ExhaustCoroutine(addIncreasedDamageE);
				yield return null;
			}
			yield break;
		}

		private IEnumerator MakeDamageFromEffectIrreducibleResponse(AddStatusEffectAction se, Power power)
		{
			// Builds an irreducible-damage effect limited to the newly added status effect and to
			// the card holding the power, then adds it through AddStatusEffect.
			MakeDamageIrreducibleStatusEffect makeDamageIrreducibleStatusEffect = new MakeDamageIrreducibleStatusEffect();
			makeDamageIrreducibleStatusEffect.StatusEffectCriteria.Effect = se.StatusEffect;
			makeDamageIrreducibleStatusEffect.StatusEffectCriteria.CardWithPower = power.CardController.Card;
			IEnumerator addIrreducibleDamageE = AddStatusEffect(makeDamageIrreducibleStatusEffect);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(addIrreducibleDamageE);
			}
			else
			{
				GameController.ExhaustCoroutine(addIrreducibleDamageE);
				yield return null;
			}
			yield break;
		}
		/// <summary>
		/// Ask a hero to select a target, then deal damage to that target. Selected target is not stored in results actions.
		/// </summary>
		public IEnumerator SelectHeroToSelectTargetAndDealDamage(HeroTurnTakerController hero, int amount, DamageType type, bool isIrreducible = false, bool optionalSelectHero = false, bool optionalDealDamage = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null)
		{
			// Picks a hero first; that hero then picks the target. The chosen target is not
			// recorded in storedResults, which holds only the hero decisions.
			IEnumerator e = this.GameController.SelectHeroToSelectTargetAndDealDamage(hero, amount, type, isIrreducible, optionalSelectHero, optionalDealDamage, allowAutoDecide, storedResults, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectHeroToDestroyTheirCard(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, bool optionalSelectHero = false, bool optionalDestroyCard = true, List<DestroyCardAction> storedResults = null, LinqTurnTakerCriteria heroCriteria = null)
		{
			// cardCriteria limits which of the chosen hero's cards may be destroyed, and
			// heroCriteria limits which heroes may be chosen.
			IEnumerator e = this.GameController.SelectHeroToDestroyTheirCard(hero, cardCriteria, optionalSelectHero, optionalDestroyCard, storedResults, heroCriteria, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}

		public IEnumerator SelectHeroTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, List<SelectTurnTakerDecision> storedResults = null, bool optional = false, bool allowAutoDecide = false, LinqTurnTakerCriteria heroCriteria = null, int? numberOfCards = null, IEnumerable<DealDamageAction> dealDamageInfo = null)
		{
			// The false, null and true literals fill GameController options this wrapper does not
			// expose. dealDamageInfo is forwarded so the choice can refer to pending damage.
			IEnumerator e = this.GameController.SelectHeroTurnTaker(hero, selectionType, optional, allowAutoDecide, storedResults, heroCriteria, numberOfCards, false, null, dealDamageInfo, true, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectHeroAndIncreaseNextDamageDealt(HeroTurnTakerController hero, int amountToIncrease, int numberOfUses = 1, LinqTurnTakerCriteria additionalCriteria = null)
		{
			// numberOfUses defaults to 1, so the increase applies to the next single damage
			// instance unless more uses are requested.
			IEnumerator e = this.GameController.SelectHeroAndIncreaseNextDamageDealt(hero, amountToIncrease, numberOfUses, additionalCriteria, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectHeroAndReduceNextDamageTaken(HeroTurnTakerController hero, int amountToReduce, int numberOfUses = 1, LinqTurnTakerCriteria additionalCriteria = null)
		{
			// This mirrors the increase method above, reducing the damage the chosen hero takes
			// next instead.
			IEnumerator e = this.GameController.SelectHeroAndReduceNextDamageTaken(hero, amountToReduce, numberOfUses, additionalCriteria, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectTargetAndIncreaseNextDamage(HeroTurnTakerController hero, int amountToIncrease, LinqCardCriteria additionalCriteria = null, int numberOfUses = 1)
		{
			// This method declares additionalCriteria before numberOfUses but forwards them in the
			// reverse order, so positional callers must follow this method's order.
			IEnumerator e = this.GameController.SelectTargetAndIncreaseNextDamage(hero, amountToIncrease, numberOfUses, additionalCriteria, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
		public IEnumerator SelectNumber(HeroTurnTakerController hero, SelectionType selectionType, int min, int max, bool optional = false, bool allowAutoDecide = false, Func<int,bool> additionalCriteria = null, List<SelectNumberDecision> storedResults = null)
		{
			// Passes min and max to GameController as the range of numbers offered;
			// additionalCriteria can further limit which numbers in that range are allowed.
			IEnumerator e = this.GameController.SelectNumber(hero, selectionType, min, max, optional, allowAutoDecide, additionalCriteria, storedResults, this.GetCardSource());
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}

		/// <summary>
		/// Ask a hero to select a target and deal damage to it.<para/>
		/// This version does not let you know how many times they did select and deal damage.<para/>
		/// If you need that, then use the other version.<para/>
		/// Try to use the most specific version of this that you can.
		/// </summary>
		public IEnumerator SelectTargetAndDealDamage(Card source, int amount, DamageType damageType, bool optional = false, bool isIrreducible = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecision = null, List<DealDamageAction> storedResults = null,
			bool allowAutoDecide = false, bool autoDecide = false, IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectEvenIfCannotDealDamage = false, int? sequenceIndex = null, StatusEffect statusEffectSource = null)
		{
			// optional true requires 0 targets, so the player may pick none; optional false
			// requires exactly 1.
			int? requiredTargets = optional ? 0 : 1;
			// Delegates to SelectTargetsAndDealDamage with a target count of 1, passing all other
			// options through, so a single-target selection follows the same path as a
			// multi-target one.
			IEnumerator e = this.SelectTargetsAndDealDamage(source, amount, damageType, 1, false, requiredTargets, isIrreducible, allowAutoDecide, autoDecide, additionalCriteria, storedResultsDecision, storedResults, followUpDamageInformation, addStatusEffect, selectEvenIfCannotDealDamage, sequenceIndex, statusEffectSource: statusEffectSource);
			if (UseUnityCoroutines)
				yield return this.GameController.StartCoroutine(e);
			else
			{
				this.GameController.ExhaustCoroutine(e);
				yield return null;
			}
		}
	}
}
