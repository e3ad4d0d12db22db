/*
 * Routines on the game controller that carry out player-facing game steps: choosing targets and
 * dealing damage, choosing turn takers and acting on them, setting HP, changing phase action
 * counts and turn phases, shuffling, skipping turns, and starting or resuming a game. Most methods
 * build an action or decision object and hand it to DoAction, MakeDecisionAction or
 * SelectCardsAndDoAction. They then either yield it as a Unity coroutine or, when
 * UseUnityCoroutines is false, run it to completion with ExhaustCoroutine and yield null. The
 * damage routines ask CanDealDamage first and show a prevention message instead of selecting when
 * nothing can get through. StartGame and ResumeGame both switch on journal recording and register
 * unlockable promo cards before play continues.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Handelabra.Sentinels.Engine.Controller
{
	public partial class GameController
	{
		/// <summary>
		/// Fixed-amount overload: the player picks up to numberOfTargets targets, and each pick is
		/// dealt the same amount through DealDamage, with any follow-up damage info shown on the
		/// decision.
		/// </summary>
		public IEnumerator SelectTargetsAndDealDamage(HeroTurnTakerController hero, DamageSource source, int amount, DamageType damageType, int? numberOfTargets, bool optional, int? requiredTargets, bool isIrreducible = false, bool allowAutoDecide = false, bool autoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecisions = null, List<DealDamageAction> storedResultsDamage = null, IEnumerable<DealDamageAction> followUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, int? overrideSequenceIndex = null, Func<bool> stopDealingDamage = null, CardSource cardSource = null)
		{
			// When numberOfTargets is null, the count used for logging and the prevention check is
			// every target in play that meets additionalCriteria. For example, 4 such targets give
			// targetCount = 4.
			int targetCount = numberOfTargets ?? FindTargetsInPlay().Where<Card>(additionalCriteria ?? ((Card card) => true)).Count();
			// The pre-damage message is logged before the prevention check, so it appears even
			// when the damage turns out to be prevented.
			LogPreDamageMessage(cardSource, source, amount, damageType, isIrreducible, targetCount, requiredTargets, optional, null, followUpDamageInformation, overrideSequenceIndex);
			// Targets must always be targetable; additionalCriteria can only narrow this set
			// further.
			Func<Card, bool> criteria = (Card card) => IsTargetable(card);
			if (additionalCriteria != null)
			{
				criteria = (Card card) => IsTargetable(card) && additionalCriteria(card);
			}
			// A non-null result is the card source whose effect stops this source from dealing
			// damage.
			CardSource preventingCardSource = CanDealDamage(source, true, cardSource);
			if (preventingCardSource != null)
			{
				// If prevention has a known count smaller than the total hits, some hits land, so
				// selection is forced on. Example: 2 preventions, 3 targets and 1 follow-up entry
				// give 3 * (1 + 1) = 6 hits; 2 < 6, so the player still selects. A null count
				// leaves the flag as the caller passed it.
				int? timesDamagePrevented = HowManyTimesIsDamagePrevented(source);
				int numberOfTargetInfo = 1;
				if (followUpDamageInformation != null)
				{
					numberOfTargetInfo += followUpDamageInformation.Count<DealDamageAction>();
				}
				if (timesDamagePrevented.HasValue && timesDamagePrevented < targetCount * numberOfTargetInfo)
				{
					selectTargetsEvenIfCannotDealDamage = true;
				}
			}
			// A null preventingCardSource means nothing prevents the damage. Otherwise the player selects
			// only when some hits can get through or the caller forced selection.
			if (preventingCardSource == null || selectTargetsEvenIfCannotDealDamage)
			{
				// storedResultsDamage is passed here so the decision and the later round-of-damage
				// step see the same list.
				SelectTargetsDecision decision = new SelectTargetsDecision(this, hero, criteria, numberOfTargets, optional, requiredTargets, allowAutoDecide, source, amount, damageType, isIrreducible, followUpDamageInformation, null, selectTargetsEvenIfCannotDealDamage, null, null, SelectionType.SelectTarget, storedResultsDamage, null, null, cardSource)
				{
					OverrideSequenceIndex = overrideSequenceIndex,
					AddStatusEffect = addStatusEffect
				};
				// autoDecide lets the decision settle without asking the player.
				if (autoDecide)
				{
					decision.AutoDecide();
				}
				// Stop predicate handed to SelectCardsAndDoAction; when the source is not a card
				// it stays false unless the caller supplied stopDealingDamage.
				Func<bool> undealableDamage = () => false;
				if (source.IsCard)
				{
					// The flip state is captured now, so a later flip of the source card is
					// detected as a change.
					bool isFlipped = source.Card.IsFlipped;
					undealableDamage = delegate
					{
						// Damage stops once the source card leaves play, loses its game text, or
						// flips.
						bool stopDamage = !source.IsInPlayAndHasGameText || !(source.Card.IsFlipped == isFlipped);
						// A keeper card source that can enter play, is not the damage source
						// itself and is not acting for a status effect also stops the damage when
						// it leaves play or loses its game text.
						if (!stopDamage && cardSource != null && cardSource.CardController.CanEnterPlay && source.Card != cardSource.Card && cardSource.Card.IsKeeper && !cardSource.IsForStatusEffect)
						{
							stopDamage = !cardSource.Card.IsInPlayAndHasGameText;
						}
						if (!stopDamage && stopDealingDamage != null)
						{
							stopDamage = stopDealingDamage();
						}
						if (stopDamage)
						{
							// A source that is in the middle of being destroyed does not stop the
							// damage, so the hits in progress still resolve.
							CardController cardController = FindCardController(source.Card);
							if (cardController != null)
							{
								stopDamage &= !cardController.IsBeingDestroyed;
							}
						}
						return stopDamage;
					};
				}
				else if (stopDealingDamage != null)
				{
					undealableDamage = stopDealingDamage;
				}
				// The list is created here because the DealDamage lambda and DoneRoundOfDamage
				// both need a shared list to record into.
				if (storedResultsDamage == null)
				{
					storedResultsDamage = new List<DealDamageAction>();
				}
				// Each selected card is dealt damage at the sequence index of its selection.
				IEnumerator dealDamageE = SelectCardsAndDoAction(decision, (SelectCardDecision d) => DealDamage(source, d.SelectedCard, amount, damageType, isIrreducible, false, storedResultsDamage, addStatusEffect, null, d.SequenceIndex, cardSource), storedResultsDecisions, undealableDamage, cardSource);
				// Same pattern as elsewhere: under Unity the routine is yielded as a coroutine;
				// otherwise it runs to the end at once and one null is yielded.
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(dealDamageE);
				}
				else
				{
					ExhaustCoroutine(dealDamageE);
					yield return null;
				}
				// The round-of-damage step runs only for multi-target or unbounded selections.
				// With NumberOfCards = 1 it is skipped; with null or 3 it runs.
				if (!decision.NumberOfCards.HasValue || decision.NumberOfCards > 1)
				{
					IEnumerator doneDamageE = DoneRoundOfDamage(storedResultsDamage, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(doneDamageE);
					}
					else
					{
						ExhaustCoroutine(doneDamageE);
						yield return null;
					}
				}
			}
			else
			{
				// Nothing is selected here; the player is only shown what prevented the damage.
				IEnumerator messageE = ShowPreventDealingDamageMessage(preventingCardSource, source, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(messageE);
				}
				else
				{
					ExhaustCoroutine(messageE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Dynamic overload: the amount is computed for each target, the target count comes from
		/// dynamicNumberOfTargets when the decision asks for it, and follow-up info is built per
		/// card.
		/// </summary>
		public IEnumerator SelectTargetsAndDealDamage(HeroTurnTakerController hero, DamageSource source, Func<Card, int?> amount, DamageType damageType, Func<int> dynamicNumberOfTargets, bool optional, int? requiredTargets, bool isIrreducible = false, bool allowAutoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecisions = null, List<DealDamageAction> storedResultsDamage = null, Func<Card, IEnumerable<DealDamageAction>> dynamicFollowUpDamageInformation = null, Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool selectTargetsEvenIfCannotDealDamage = false, int? overrideSequenceIndex = null, TargetInfo damageSourceInfo = null, CardSource cardSource = null)
		{
			Func<Card, bool> fullCriteria = (Card card) => IsTargetable(card);
			if (additionalCriteria != null)
			{
				fullCriteria = (Card card) => IsTargetable(card) && additionalCriteria(card);
			}
			// The potential target count is taken once, before any damage is dealt, and is used
			// only for the prevention check.
			int numberOfPotentialTargets = FindTargetsInPlay().Where<Card>(fullCriteria).Count();
			// When no card or turn taker source is given, damageSourceInfo selects one. A probe
			// DealDamageAction with no source or target describes the damage during that choice.
			if (source == null || !source.IsCardOrTurnTaker)
			{
				if (damageSourceInfo != null)
				{
					List<Card> storedDamageSource = new List<Card>();
					IEnumerator e = damageSourceInfo.GetTargets(this, storedDamageSource, new DealDamageAction(cardSource, null, null, amount, damageType, isIrreducible, null, null, null, false), selectTargetsEvenIfCannotDealDamage, SelectionType.DealDamage, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(e);
					}
					else
					{
						ExhaustCoroutine(e);
						yield return null;
					}
					// The first card chosen becomes the source; if none was chosen, the source
					// wraps a null card.
					source = new DamageSource(this, storedDamageSource.FirstOrDefault());
					if (source == null)
					{
						Log.Error("Could not find a damage source!");
					}
				}
			}
			CardSource preventingCardSource = CanDealDamage(source, true, cardSource);
			if (preventingCardSource != null)
			{
				int? timesDamagePrevented = HowManyTimesIsDamagePrevented(source);
				// Unlike the fixed overload, follow-up hits are not counted here. Example: 2
				// preventions against 3 potential targets means 2 < 3, so selection is forced on.
				if (timesDamagePrevented.HasValue && timesDamagePrevented < numberOfPotentialTargets)
				{
					selectTargetsEvenIfCannotDealDamage = true;
				}
			}
			if (preventingCardSource == null || selectTargetsEvenIfCannotDealDamage)
			{
				if (storedResultsDamage == null)
				{
					storedResultsDamage = new List<DealDamageAction>();
				}
				// The number of targets is passed as null, and dynamicNumberOfTargets is passed
				// alongside it.
				SelectTargetsDecision decision = new SelectTargetsDecision(this, hero, fullCriteria, null, optional, requiredTargets, allowAutoDecide, source, amount, damageType, isIrreducible, null, dynamicFollowUpDamageInformation, selectTargetsEvenIfCannotDealDamage, dynamicNumberOfTargets, null, SelectionType.SelectTarget, null, null, null, cardSource)
				{
					OverrideSequenceIndex = overrideSequenceIndex
				};
				// No stop predicate is given, so damage continues through all selections
				// regardless of the source's state.
				IEnumerator dealDamageE = SelectCardsAndDoAction(decision, (SelectCardDecision d) => DealDamage(source, d.SelectedCard, amount, damageType, isIrreducible, false, storedResultsDamage, addStatusEffect, damageSourceInfo, d.SequenceIndex, cardSource), storedResultsDecisions, cardSource: cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(dealDamageE);
				}
				else
				{
					ExhaustCoroutine(dealDamageE);
					yield return null;
				}
				// Here the round-of-damage step always runs, however many targets were chosen.
				dealDamageE = DoneRoundOfDamage(storedResultsDamage, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(dealDamageE);
				}
				else
				{
					ExhaustCoroutine(dealDamageE);
					yield return null;
				}
			}
			else
			{
				IEnumerator messageE = ShowPreventDealingDamageMessage(preventingCardSource, source, cardSource);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(messageE);
				}
				else
				{
					ExhaustCoroutine(messageE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Offers a choice among turn takers. Every non-hero is a candidate; a hero is a candidate
		/// only if it is not incapacitated or out of the game and is visible to cardSource.
		/// </summary>
		public IEnumerator SelectTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, bool optional, bool allowAutoDecide, List<SelectTurnTakerDecision> storedResults, Func<TurnTaker, bool> additionalCriteria = null, int? numberOfCards = null, IEnumerable<DealDamageAction> dealDamageInfo = null, CardSource cardSource = null)
		{
			IEnumerable<TurnTaker> allTurnTakers = Game.TurnTakers.Where((TurnTaker t) => !t.IsHero || (t.IsHero && !t.ToHero().IsIncapacitatedOrOutOfGame && IsTurnTakerVisibleToCardSource(t, cardSource)));
			if (additionalCriteria != null)
			{
				allTurnTakers = allTurnTakers.Where(additionalCriteria);
			}
			SelectTurnTakerDecision decision = new SelectTurnTakerDecision(this, hero, allTurnTakers, selectionType, optional, allowAutoDecide, numberOfCards, null, dealDamageInfo, null, cardSource);
			// The decision is stored before it resolves, so callers get it even when it is settled
			// automatically.
			if (storedResults != null)
			{
				storedResults.Add(decision);
			}
			// A single mandatory candidate is chosen without asking. With zero candidates and
			// optional false, no decision is made and the stored decision keeps no selection.
			if (allTurnTakers.Count() == 1 && !optional)
			{
				decision.SelectedTurnTaker = decision.Choices.FirstOrDefault();
				decision.FinishedSelecting = true;
			}
			else if (allTurnTakers.Count() > 1 || optional)
			{
				IEnumerator routine = MakeDecisionAction(decision);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(routine);
				}
				else
				{
					ExhaustCoroutine(routine);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Resolves one turn-taker decision and then runs the action on the chosen turn taker.
		/// </summary>
		public IEnumerator SelectTurnTakerAndDoAction(SelectTurnTakerDecision selectTurnTaker, Func<TurnTaker, IEnumerator> actionWithTurnTaker)
		{
			// No choices means selection is over; the action below will not run because nothing
			// gets selected.
			if (selectTurnTaker.Choices.Count() == 0)
			{
				selectTurnTaker.FinishedSelecting = true;
			}
			// An auto-decided decision takes the first choice without prompting.
			if (selectTurnTaker.AllowAutoDecide && selectTurnTaker.AutoDecided)
			{
				selectTurnTaker.SelectedTurnTaker = selectTurnTaker.Choices.FirstOrDefault();
			}
			else if (!selectTurnTaker.FinishedSelecting)
			{
				IEnumerator routine = MakeDecisionAction(selectTurnTaker);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(routine);
				}
				else
				{
					ExhaustCoroutine(routine);
					yield return null;
				}
			}
			// The action runs only for a completed, uncancelled decision that produced a turn
			// taker, so declining an optional choice skips it.
			if (!selectTurnTaker.WasCancelled && selectTurnTaker.Completed && selectTurnTaker.SelectedTurnTaker != null)
			{
				IEnumerator enumerator = actionWithTurnTaker(selectTurnTaker.SelectedTurnTaker);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(enumerator);
				}
				else
				{
					ExhaustCoroutine(enumerator);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Repeats single turn-taker choices until the multi-choice decision completes, is
		/// cancelled, or its card source can no longer perform actions.
		/// </summary>
		public IEnumerator SelectTurnTakersAndDoAction(SelectTurnTakersDecision selectTurnTakersDecision, Func<TurnTaker, IEnumerator> actionWithTurnTaker, List<SelectTurnTakerDecision> storedResults = null, CardSource cardSource = null)
		{
			// When no turn taker meets the criteria, a "There are no …" message is sent if the
			// criteria have a description, and nothing else happens.
			if (FindTurnTakersWhere(selectTurnTakersDecision.Criteria.Criteria).Count() == 0)
			{
				if (!string.IsNullOrEmpty(selectTurnTakersDecision.Criteria.Description))
				{
					IEnumerator sendMessageE = SendMessageAction("There are no " + selectTurnTakersDecision.Criteria.Description + ".", Priority.High, cardSource);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(sendMessageE);
					}
					else
					{
						ExhaustCoroutine(sendMessageE);
						yield return null;
					}
				}
				yield break;
			}
			YesNoDecision yesNo = null;
			// Optional selections first ask a yes/no question. It is forced to no when
			// RequiredDecisions is exactly 0.
			if (selectTurnTakersDecision.IsOptional)
			{
				bool forcedNo = false;
				if (selectTurnTakersDecision.RequiredDecisions.HasValue && selectTurnTakersDecision.RequiredDecisions == 0)
				{
					forcedNo = true;
				}
				yesNo = new YesNoAmountDecision(this, selectTurnTakersDecision.HeroTurnTakerController, selectTurnTakersDecision.SelectionType, selectTurnTakersDecision.NumberOfTurnTakers, forcedNo, false, null, null, cardSource);
				IEnumerator yesNoE = MakeDecisionAction(yesNo);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(yesNoE);
				}
				else
				{
					ExhaustCoroutine(yesNoE);
					yield return null;
				}
			}
			// Declining ends the routine. For non-optional selections yesNo stays null, but this
			// check is never reached for them.
			if (selectTurnTakersDecision.IsOptional && !DidAnswerYes(yesNo))
			{
				yield break;
			}
			while (!selectTurnTakersDecision.WasCancelled && !selectTurnTakersDecision.Completed && CanCardSourcePerformActions(selectTurnTakersDecision.CardSource))
			{
				// Each round gets its next sub-decision from the parent, which tracks what has
				// already been chosen.
				SelectTurnTakerDecision decision = selectTurnTakersDecision.GetNextSelectTurnTakerDecision();
				if (storedResults != null)
				{
					storedResults.Add(decision);
				}
				// With a single remaining choice, a mandatory sub-decision is picked
				// automatically; an optional one is shown to the player unless it was already
				// auto-decided.
				if (decision.Choices.Count() == 1)
				{
					if (!decision.IsOptional)
					{
						decision.AllowAutoDecide = true;
						decision.AutoDecide();
					}
					else if (!decision.AutoDecided)
					{
						decision.AllowAutoDecide = false;
					}
				}
				IEnumerator selectDoE = SelectTurnTakerAndDoAction(decision, actionWithTurnTaker);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(selectDoE);
				}
				else
				{
					ExhaustCoroutine(selectDoE);
					yield return null;
				}
				// Once one round is auto-decided, the whole parent decision is marked auto-decided
				// for its later rounds.
				if (decision.AllowAutoDecide && decision.AutoDecided)
				{
					selectTurnTakersDecision.AutoDecide();
				}
				// An optional round that ends without a pick counts as the player stopping, which
				// ends the loop.
				if (decision.IsOptional && decision.FinishedSelecting && decision.SelectedTurnTaker == null)
				{
					selectTurnTakersDecision.FinishedSelecting = true;
				}
				if (decision.WasCancelled)
				{
					selectTurnTakersDecision.WasCancelled = true;
				}
				// One or no choices left means this was the last possible round.
				if (decision.Choices.Count() <= 1)
				{
					selectTurnTakersDecision.FinishedSelecting = true;
				}
			}
		}

		/// <summary>
		/// Convenience overload: builds the multi-turn-taker decision from the given criteria and
		/// options, then runs the loop above.
		/// </summary>
		public IEnumerator SelectTurnTakersAndDoAction(HeroTurnTakerController hero, LinqTurnTakerCriteria turnTakerCriteria, SelectionType selectionType, Func<TurnTaker, IEnumerator> actionWithTurnTaker, int? numberOfTurnTakers = null, bool optional = false, int? requiredDecisions = null, List<SelectTurnTakerDecision> storedResults = null, bool allowAutoDecide = false, IEnumerable<DealDamageAction> dealDamageInfo = null, Func<string> extraInfo = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
		{
			SelectTurnTakersDecision selectTurnTakersDecision = new SelectTurnTakersDecision(this, hero, turnTakerCriteria, selectionType, numberOfTurnTakers, optional, requiredDecisions, true, allowAutoDecide, null, dealDamageInfo, extraInfo, cardSource, associatedCards);
			IEnumerator e = SelectTurnTakersAndDoAction(selectTurnTakersDecision, actionWithTurnTaker, storedResults, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(e);
			}
			else
			{
				ExhaustCoroutine(e);
				yield return null;
			}
		}

		/// <summary>
		/// Activates every controller whose deck identifier equals identifier; with no match,
		/// nothing happens.
		/// </summary>
		public IEnumerator SetActiveTurnTaker(string identifier)
		{
			foreach (TurnTakerController turnTakerController in _turnTakerControllers)
			{
				if (turnTakerController.TurnTaker.DeckDefinition.Identifier == identifier)
				{
					IEnumerator setActiveEnumerator = SetActiveTurnTaker(turnTakerController.TurnTaker);
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(setActiveEnumerator);
					}
					else
					{
						ExhaustCoroutine(setActiveEnumerator);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// The action is attributed to cardSource when one is given, otherwise to the controller
		/// itself; the shuffle, phase-count and skip methods below follow the same rule.
		/// </summary>
		public IEnumerator SetHP(Card hpGainer, int amount, CardSource cardSource = null)
		{
			SetHPAction action = null;
			if (cardSource != null)
			{
				action = new SetHPAction(cardSource, hpGainer, amount);
			}
			else
			{
				action = new SetHPAction(this, hpGainer, amount);
			}
			IEnumerator doAction = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// The player picks targets that pass criteria, and each one's HP is set to
		/// amountBasedOnTarget evaluated for that card at the moment it is picked.
		/// </summary>
		public IEnumerator SetHP(HeroTurnTakerController hero, Func<Card, bool> criteria, Func<Card, int> amountBasedOnTarget, int? numberOfCardsToHeal = null, bool optional = false, int? requiredHpGainers = null, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
		{
			Func<Card, bool> fullCriteria = (Card card) => IsTargetable(card) && criteria(card);
			SelectCardsDecision decision = new SelectCardsDecision(this, hero, fullCriteria, SelectionType.SetHP, numberOfCardsToHeal, optional, requiredHpGainers, true, true, false, null, null, null, null, cardSource);
			// When ShouldAutoGainHP allows it, the selection is made without prompting.
			if (ShouldAutoGainHP(null, null, null, cardSource))
			{
				decision.AutoDecide();
			}
			IEnumerator selectAndHealE = SelectCardsAndDoAction(decision, (SelectCardDecision d) => SetHP(d.SelectedCard, amountBasedOnTarget(d.SelectedCard), cardSource), storedResults, null, cardSource);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(selectAndHealE);
			}
			else
			{
				ExhaustCoroutine(selectAndHealE);
				yield return null;
			}
		}

		/// <summary>
		/// The phase's action count is set from how many cards match cardCriteria, as the action
		/// works it out.
		/// </summary>
		public IEnumerator SetPhaseActionCountBasedOnNumberOfMatchingCards(TurnPhase phase, CardCriteria cardCriteria, CardSource cardSource)
		{
			SetPhaseActionCountAction action = null;
			if (cardSource != null)
			{
				action = new SetPhaseActionCountAction(cardSource, phase, cardCriteria);
			}
			else
			{
				action = new SetPhaseActionCountAction(this, phase, cardCriteria);
			}
			IEnumerator doAction = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// A null amount is passed through to the action unchanged.
		/// </summary>
		public IEnumerator SetPhaseActionCount(TurnPhase phase, int? amount, CardSource cardSource)
		{
			SetPhaseActionCountAction action = null;
			if (cardSource != null)
			{
				action = new SetPhaseActionCountAction(cardSource, phase, amount);
			}
			else
			{
				action = new SetPhaseActionCountAction(this, phase, amount);
			}
			IEnumerator doAction = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doAction);
			}
			else
			{
				ExhaustCoroutine(doAction);
				yield return null;
			}
		}

		/// <summary>
		/// Moves from the currently active phase to turnPhase through a PhaseChangeAction; a null
		/// phase does nothing.
		/// </summary>
		public IEnumerator SetTurnPhase(TurnPhase turnPhase, bool isEphemeral = false, bool forceIncrementTurnIndex = false, CardSource cardSource = null)
		{
			// An ephemeral change made by a card is rebuilt as a new phase tied to that card,
			// keeping the turn taker and phase kind.
			if (isEphemeral && cardSource != null)
			{
				turnPhase = new TurnPhase(turnPhase.TurnTaker, turnPhase.Phase, cardSource.Card);
			}
			if (turnPhase != null)
			{
				_ = Game.ActiveTurnPhase;
				PhaseChangeAction action = new PhaseChangeAction(this, Game.ActiveTurnPhase, turnPhase, isEphemeral, forceIncrementTurnIndex);
				IEnumerator phaseChangeEnumerator = DoAction(action);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(phaseChangeEnumerator);
				}
				else
				{
					ExhaustCoroutine(phaseChangeEnumerator);
					yield return null;
				}
			}
		}

		/// <summary>
		/// True only when the phase's turn taker has neither played a card this turn (cards merely
		/// put into play don't count) nor used a power this turn. Example: one power use gives
		/// false.
		/// </summary>
		public bool ShouldDrawTwoCardsInsteadOfOne(TurnPhase turnPhase)
		{
			IEnumerable<PlayCardJournalEntry> playCardsThisTurn = Game.Journal.PlayCardEntriesThisTurn().Where((PlayCardJournalEntry e) => e.CardPlayed.Owner == turnPhase.TurnTaker && !e.IsPutIntoPlay);
			IEnumerable<UsePowerJournalEntry> usePowersThisTurn = Game.Journal.UsePowerEntriesThisTurn().Where((UsePowerJournalEntry e) => e.PowerUser == turnPhase.TurnTaker);
			return playCardsThisTurn.Count() == 0 && usePowersThisTurn.Count() == 0;
		}

		public IEnumerator ShuffleCards(Location location, CardSource cardSource = null)
		{
			ShuffleCardsAction action = null;
			if (cardSource != null)
			{
				action = new ShuffleCardsAction(cardSource, location);
			}
			else
			{
				action = new ShuffleCardsAction(this, location);
			}
			IEnumerator shuffleActionE = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(shuffleActionE);
			}
			else
			{
				ExhaustCoroutine(shuffleActionE);
				yield return null;
			}
		}

		public IEnumerator ShuffleTrashIntoDeck(TurnTakerController turnTakerController, bool necessaryToPlayCard = false, CardSource cardSource = null)
		{
			ShuffleTrashIntoDeckAction action = null;
			if (cardSource != null)
			{
				action = new ShuffleTrashIntoDeckAction(cardSource, turnTakerController, necessaryToPlayCard);
			}
			else
			{
				action = new ShuffleTrashIntoDeckAction(this, turnTakerController, necessaryToPlayCard);
			}
			IEnumerator doActionE = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doActionE);
			}
			else
			{
				ExhaustCoroutine(doActionE);
				yield return null;
			}
		}

		public IEnumerator SkipToNextTurn(CardSource cardSource = null)
		{
			// Takes the phase after the active turn taker's last phase and skips straight to it,
			// keeping its ephemeral flag.
			TurnPhase nextTurnPhase = FindNextTurnPhase(FindLastTurnPhase(ActiveTurnPhase.TurnTaker));
			SkipToTurnPhaseAction action = null;
			if (cardSource != null)
			{
				action = new SkipToTurnPhaseAction(cardSource, nextTurnPhase, nextTurnPhase.IsEphemeral);
			}
			else
			{
				action = new SkipToTurnPhaseAction(this, nextTurnPhase, nextTurnPhase.IsEphemeral);
			}
			IEnumerator doActionE = DoAction(action);
			if (UseUnityCoroutines)
			{
				yield return StartCoroutine(doActionE);
			}
			else
			{
				ExhaustCoroutine(doActionE);
				yield return null;
			}
		}

		/// <summary>
		/// Cycles whole turns until turnTakerC is active or the game ends. The do-while always
		/// advances at least one turn, even if turnTakerC is already active.
		/// </summary>
		public IEnumerator SkipToTurnTakerTurn(TurnTakerController turnTakerC)
		{
			do
			{
				IEnumerator skipE = CyclePhasesToNextTurn(1);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(skipE);
				}
				else
				{
					ExhaustCoroutine(skipE);
					yield return null;
				}
			}
			while (ActiveTurnTakerController != turnTakerC && !IsGameOver);
		}

		/// <summary>
		/// Order matters here: recording starts first so setup is journaled, controllers start one
		/// at a time in list order, and Game.StartGame runs last.
		/// </summary>
		public IEnumerator StartGame(bool startTurnTakerControllers = true)
		{
			Game.Journal.Recording = true;
			SetupUnlockables();
			if (startTurnTakerControllers)
			{
				foreach (TurnTakerController turnTakerController in TurnTakerControllers)
				{
					IEnumerator startE = turnTakerController.StartGame();
					if (UseUnityCoroutines)
					{
						yield return StartCoroutine(startE);
					}
					else
					{
						ExhaustCoroutine(startE);
						yield return null;
					}
				}
			}
			Game.StartGame();
		}

		/// <summary>
		/// Same setup as StartGame, without starting the controllers or the game model.
		/// </summary>
		public void ResumeGame()
		{
			Game.Journal.Recording = true;
			SetupUnlockables();
		}

		private void SetupUnlockables()
		{
			_promoCardManager.AddUnlockablePromoCards();
		}

		/// <summary>
		/// A turn taker in the middle of its own turn (not in its start or end phase) has that turn
		/// ended first, so its phases are rebuilt only outside an active mid-turn phase.
		/// </summary>
		public IEnumerator UpdateTurnPhasesForTurnTaker(TurnTakerController ttc, bool incapacitated)
		{
			if (ActiveTurnTaker != null && ActiveTurnPhase.TurnTaker == ttc.TurnTaker && !ActiveTurnPhase.IsStart && !ActiveTurnPhase.IsEnd)
			{
				IEnumerator endTurn = ImmediatelyEndTurn(ttc);
				if (UseUnityCoroutines)
				{
					yield return StartCoroutine(endTurn);
				}
				else
				{
					ExhaustCoroutine(endTurn);
					yield return null;
				}
			}
			ttc.TurnTaker.UpdateTurnPhases(incapacitated);
		}
	}
}
