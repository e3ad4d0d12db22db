using Handelabra.Sentinels.Engine.Model;
using System;
using Handelabra;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller
{
	/// <summary>
	///  The CardController provides much of the functionality that is required by card
	///  definitions.  Each controller has an instance of a card associated with it
	///  called the "Card".  In the specially marked areas, the player can add code
	///  that will allow the cards to modify the state of the game.
	/// </summary>
	public partial class CardController
	{
		#region Hero and Environment Target Manipulation

		/// <summary>
		/// Coroutine for 1 hero to deal 1 target {0} damage, where {0} is a dynamic value.
		/// </summary>
		/// <param name="amount">Funcion that provides the amount of damage to deal</param>
		protected IEnumerator DealDamageToHighestHP(Card source, int ranking, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType type, bool isIrreducible = false,
									  bool optional = false, List<DealDamageAction> storedResults = null, Func<int> numberOfTargets = null,
									  Func<DealDamageAction, IEnumerator> addStatusEffect = null, TargetInfo damageSourceInfo = null, bool selectTargetEvenIfCannotDealDamage = false)
		{
			// Treats a missing count as a single target, so the single-target branch below runs.
			// The count delegate is evaluated again in each comparison, so it should return the
			// same value every time it is called.
			if(numberOfTargets == null) { numberOfTargets = () => 1; }

			// A damage source is picked through damageSourceInfo only when no source card was
			// given. If that selection stores nothing, source stays null and damage is dealt with
			// a null source.
			if(source == null && damageSourceInfo != null)
			{
				//Invoke the dealDamageSourceInfo select target coroutine, setting the Card parameter
				//of the dealdamageaction to storedDamageSource
				List<Card> storedDamageSource = new List<Card>();
				CardSource sourceCS = GetCardSource();
				// The action passed here has no source and no target. It only tells the selection
				// what damage is about to be dealt.
				IEnumerator damageSourceE = damageSourceInfo.GetTargets(GameController, storedDamageSource, new DealDamageAction(sourceCS, null, null, amount, type, isIrreducible), selectTargetEvenIfCannotDealDamage, SelectionType.DealDamage, sourceCS);
				// Every nested step follows the same pattern. Under Unity the step is yielded to
				// the engine's scheduler; otherwise it runs to completion immediately, and a
				// single null is yielded so the caller still advances one step.
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(damageSourceE);
				}
				else
				{
					GameController.ExhaustCoroutine(damageSourceE);
					yield return null;
				}
				//Now set the card damage source
				if(storedDamageSource.FirstOrDefault() != null)
				{
					source = storedDamageSource.First();
				}
			}

			if(numberOfTargets() == 1)
			{
				Card highest = null;
				List<Card> resultCards = new List<Card>();
				// This action is a probe used only to rank candidates. It carries the source,
				// amount and type, so the search can skip targets this damage could not hurt,
				// unless selectTargetEvenIfCannotDealDamage is set.
				DealDamageAction dummyAction  = new DealDamageAction(GameController, new DamageSource(GameController, source), null, amount, type, isIrreducible, addStatusEffect);
				DealDamageAction[] ignoreActions = new DealDamageAction[] { dummyAction };
				//Invoke the highest HP coroutine, setting the Card parameter of the dealdamageaction to resultCard
				IEnumerator findE = GameController.FindTargetWithHighestHitPoints(ranking, targetCriteria, resultCards, dummyAction, ignoreActions, selectTargetEvenIfCannotDealDamage, false, null, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(findE);
				}
				else
				{
					GameController.ExhaustCoroutine(findE);
					yield return null;
				}
				highest = resultCards.FirstOrDefault();

				if(highest != null)
				{
					// The target is matched by reference to the single card that was found, so
					// only that card can be hit even if other targets tie on hit points.
					IEnumerator damageE = DealDamage(source, (Card c) => c == highest, amount, type, isIrreducible, optional, storedResults, null, addStatusEffect, selectTargetEvenIfCannotDealDamage, null, damageSourceInfo);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(damageE);
					}
					else
					{
						GameController.ExhaustCoroutine(damageE);
						yield return null;
					}
				}
			}
			else if (numberOfTargets() > 1)
			{
				List<Card> highest = new List<Card>();
				DealDamageAction findMultipleHighestDummyAction = new DealDamageAction(GameController, new DamageSource(GameController, source), null, amount, type, isIrreducible);

				// Unlike the single-target branch, no ignore actions are passed here, and the
				// status-effect callback is left off the probe action.
				IEnumerator findHighestE = GameController.FindTargetsWithHighestHitPoints(ranking, numberOfTargets(), targetCriteria, highest, findMultipleHighestDummyAction, null, selectTargetEvenIfCannotDealDamage, false, null, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(findHighestE);
				}
				else
				{
					GameController.ExhaustCoroutine(findHighestE);
					yield return null;
				}

				// The damage step is capped at numberOfTargets, and the criteria restrict it to
				// the cards found above. If the search returned nothing, the criteria match no
				// card. damageSourceInfo is not passed on here, which differs from the
				// single-target branch.
				IEnumerator dealDamageE = DealDamage(source, (Card card) => highest.Contains(card), amount, type, isIrreducible, optional, storedResults, null, addStatusEffect, selectTargetEvenIfCannotDealDamage, numberOfTargets, null);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(dealDamageE);
				}
				else
				{
					GameController.ExhaustCoroutine(dealDamageE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Coroutine for 1 hero to deal 1 target {0} damage.
		/// </summary>
		/// <param name="source"> The source of the damage.</param>
		/// <param name="ranking"> The ranking of the card to be destroyed, ordered by HP.</param>
		/// <param name="targetCriteria"> A test on the source card to determine eligibity for this action.</param>
		/// <param name="amount"> How much damage is being dealt.</param>
		/// <param name="isIrreducible"> If true, damage cannot be modified by any means.</param>
		/// <param name="optional"> If true, damage can be optional</param>
		/// <param name="storedResults"> A list that is intended to store the results of this damage and allow other cards to use them.</param>
		/// <param name="numberOfTargets"> Number of targets to deal damage to.</param>
		/// <param name="addStatusEffect"> An optional routine that can add any status effect modifiers.</param>
		protected IEnumerator DealDamageToLowestHP(Card source, int ranking, 
		                                    Func<Card, bool> targetCriteria, int amount, DamageType type, 
		                                    bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, int numberOfTargets = 1, TargetInfo damageSourceInfo = null, 
		                                    Func<DealDamageAction, IEnumerator> addStatusEffect = null)
		{
			// Wraps the fixed amount in a delegate that ignores the card, so both overloads share
			// one body. For example, amount 2 gives every target 2 before modifiers.
			IEnumerator coroutine = DealDamageToLowestHP(source, ranking, targetCriteria, (Card card) => amount, type, isIrreducible, optional, storedResults, numberOfTargets, damageSourceInfo, addStatusEffect);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(coroutine);
			}
			else
			{
				GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
		}

		/// <summary>
		/// Coroutine for 1 hero to deal 1 target {0} damage defined by a coroutine, where {0} is a dynamic value.
		/// </summary>
		/// <param name="amount">Funcion that provides the amount of damage to deal through a text coroutine.</param>
		protected IEnumerator DealDamageToLowestHP(Card source, int ranking, Func<Card, bool> targetCriteria,
		                                    Func<Card, int?> amount, DamageType type,
		                                    bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, int numberOfTargets = 1, TargetInfo damageSourceInfo = null,
		                                    Func<DealDamageAction, IEnumerator> addStatusEffect = null, bool evenIfCannotDealDamage = false)
		{
			// Unlike the highest-HP version, a damageSourceInfo here overrides any source that was
			// passed in, not only a null one. If the selection yields nothing, the original source
			// is kept.
			if(damageSourceInfo != null)
			{
				//Invoke the dealDamageSourceInfo select target coroutine, setting the Card parameter
				//of the dealdamageaction to storedDamageSource
				List<Card> storedDamageSource = new List<Card>();
				IEnumerator damageSourceE = damageSourceInfo.GetTargets(GameController, storedDamageSource, new DealDamageAction(GetCardSource(), null, null, amount, type, isIrreducible), evenIfCannotDealDamage, SelectionType.DealDamage, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(damageSourceE);
				}
				else
				{
					GameController.ExhaustCoroutine(damageSourceE);
					yield return null;
				}

				//Now set the card damage source
				if(storedDamageSource.FirstOrDefault() != null)
				{
					source = storedDamageSource.First();
				}
			}

			if(numberOfTargets == 1)
			{
				Card lowest = null;
				List<Card> resultCards = new List<Card>();
				DealDamageAction dummyAction = new DealDamageAction(GameController, new DamageSource(GameController, source), null, amount, type, isIrreducible);
				//Invoke the lowest HP coroutine, setting the Card parameter of the dealdamageaction to resultCard
				IEnumerator findE = GameController.FindTargetWithLowestHitPoints(ranking, targetCriteria, resultCards, dummyAction, null, evenIfCannotDealDamage, false, null, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(findE);
				}
				else
				{
					GameController.ExhaustCoroutine(findE);
					yield return null;
				}
				lowest = resultCards.FirstOrDefault();

				if(lowest != null)
				{
					IEnumerator damageE = DealDamage(source, (Card c) => c == lowest, amount, type, isIrreducible, optional, storedResults, null, addStatusEffect, evenIfCannotDealDamage, null, damageSourceInfo);
					if (UseUnityCoroutines)
					{
						yield return GameController.StartCoroutine(damageE);
					}
					else
					{
						GameController.ExhaustCoroutine(damageE);
						yield return null;
					}
				}
			}
			else if(numberOfTargets > 1)
			{
				List<Card> lowest = new List<Card>();
				DealDamageAction findMultipleLowestDummyAction = new DealDamageAction(GameController, new DamageSource(GameController, source), null, amount, type, isIrreducible);

				IEnumerator findLowestE = GameController.FindTargetsWithLowestHitPoints(ranking, numberOfTargets, targetCriteria, lowest, findMultipleLowestDummyAction, null, evenIfCannotDealDamage, false, null, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(findLowestE);
				}
				else
				{
					GameController.ExhaustCoroutine(findLowestE);
					yield return null;
				}

				// The count is captured in a delegate because the multi-target DealDamage overload
				// takes its target count as a Func.
				IEnumerator dealDamageE = DealDamage(source, (Card card) => lowest.Contains(card), amount, type, isIrreducible, optional, storedResults, null, addStatusEffect, evenIfCannotDealDamage, () => numberOfTargets, damageSourceInfo);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(dealDamageE);
				}
				else
				{
					GameController.ExhaustCoroutine(dealDamageE);
					yield return null;
				}
			}
		}

		/// <summary>
		/// Coroutine for asking the player to deal damage to a target with the most cards in (their/a hero's play area?)
		/// </summary>
		/// <param name="source">The card dealing damage</param>
		/// <param name="ranking">The ranking of cards, with most cards in hand being 1st</param>
		/// <param name="targetCriteria">The criteria the target must fit to be selected</param>
		/// <param name="amount">The ammount of damage to deal to the target</param>
		/// <param name="type">The type of damage to deal to the target</param>
		/// <param name="isIrreducible">Determines whether the damage can be prevented</param>
		/// <param name="optional">Determines whether not selecting a target or not dealing damage is optional</param>
		/// <param name="storedResults">A generic list that can be used to store results in</param>
		/// <param name="numberOfTargets">How many targets will be dealt damage to</param>
		/// <param name="mostFewestSelectionType">Determines whether to select the most or fewest heroes in plat area.</param>
		protected IEnumerator DealDamageToMostCardsInPlay(Card source, int ranking, LinqCardCriteria targetCriteria,
		                                    int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null,
											int numberOfTargets = 1, Func<Card, bool> cardInPlayCriteria = null, bool selectEvenIfCannotDealDamage = false, List<Card> storedResultsTarget = null,
									  		SelectionType? mostFewestSelectionType = null)
		{
			// Callers that do not need the chosen targets still get a working list, because the
			// damage step below reads its contents.
			if(storedResultsTarget == null )
			{
				storedResultsTarget = new List<Card>();
			}

			// numberOfTargets is passed as the number of heroes to rank. Each chosen hero
			// contributes the targets that meet targetCriteria.
			IEnumerator storedResultsE = FindHeroTargetWithMostCardsInPlay(storedResultsTarget, SelectionType.SelectTarget, ranking, numberOfTargets, targetCriteria, cardInPlayCriteria, new DealDamageAction(GetCardSource(), new DamageSource(this.GameController, source), null, amount, type, isIrreducible), selectEvenIfCannotDealDamage, false, mostFewestSelectionType);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(storedResultsE);
			}
			else
			{
				GameController.ExhaustCoroutine(storedResultsE);
				yield return null;
			}

			// When no hero qualifies, no damage is dealt at all, so an optional prompt never
			// appears.
			if(storedResultsTarget.Count() > 0)
			{
				// Unlike the HP-based helpers, the amount here is fixed, and status effects, the
				// damage source selection and the target cap are not forwarded.
				IEnumerator dealDamageE = DealDamage(source, (Card card) => storedResultsTarget.Contains(card), amount, type, isIrreducible, optional, storedResults);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(dealDamageE);
				}
				else
				{
					GameController.ExhaustCoroutine(dealDamageE);
					yield return null;
				}
			}
		}
		/// <summary>
		/// Coroutine for selfHarm
		/// </summary>
		/// <param name="targetCriteria">The criteria the target must fit to be selected</param>
		/// <param name="amount">The ammount of damage to deal to the target</param>
		/// <param name="type">The type of damage to deal to the target</param>
		/// <param name="isIrreducible">Determines whether the damage can be prevented</param>
		/// <param name="storedResults">A generic list that can be used to store results in</param>
		protected IEnumerator DealDamageToSelf(Func<Card, bool> targetCriteria,
							   int amount, DamageType type, bool isIrreducible = false, List<DealDamageAction> storedResults = null)
		{
			// DecisionMaker chooses which of its own matching targets takes the damage.
			IEnumerator damageSelfE = GameController.DealDamageToSelf(DecisionMaker, targetCriteria, amount, type, isIrreducible, storedResults, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(damageSelfE);
			}
			else
			{
				GameController.ExhaustCoroutine(damageSelfE);
				yield return null;
			}
		}

		/// <summary>
		/// Overload of the DealDamageToSelf coroutine that takes a function as a parameter to determine the amount of damage dealt.
		/// </summary>
		/// <param name="targetCriteria"></param>
		/// <param name="amount"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		protected IEnumerator DealDamageToSelf(Func<Card, bool> targetCriteria, Func<Card, int?> dynamicAmount, DamageType type)
		{
			IEnumerator dealDamageSelf = GameController.DealDamageToSelf(DecisionMaker, targetCriteria, dynamicAmount, type, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(dealDamageSelf);
			}
			else
			{
				GameController.ExhaustCoroutine(dealDamageSelf);
				yield return null;
			}
		}

		/// <summary>
		/// Coroutine for the identification of Targets with the most cards in play.
		/// </summary>
		/// <param name="storedResults"> A list that the coroutine stores the results in.</param>
		/// <param name="selectionType"> Specifies whether the action is performed in relation to the most or fewest hero cards.</param>
		/// <param name="ranking"> The ranking of the selected hero.</param>
		/// <param name="numberOfHeroes">How many heroes to select the most/fewest cards in play of.</param>
		/// <param name="targetCriteria">The criteria the target must fit to be selected.</param>
		/// <param name="cardInPlayCriteria"> A method that defines the criteria the NumCardsFunction will be, default of this is HeroUtilities.IsHeroMDP.</param>
		/// <param name="damageInfo"> An object to store the results in if you're storing a damage action </param>
		/// <param name="evenIfCannotDealDamage"> Will find a target even if they're immune to the DealDamageAction or cannot be dealt damage for any reason.</param>
		protected IEnumerator FindHeroTargetWithMostCardsInPlay(List<Card> storedResults, SelectionType selectionType, int ranking = 1, int numberOfHeroes = 1, LinqCardCriteria targetCriteria = null, Func<Card, bool> cardInPlayCriteria = null, DealDamageAction damageInfo = null, bool evenIfCannotDealDamage = false, bool optional = false, SelectionType? mostFewestSelectionType = null)
		{

			// Ranking and the hero count are wrapped in delegates because TargetInfo reads them
			// lazily. mostFewestSelectionType may switch the selection to fewest cards instead of
			// most.
			TargetInfo findTargetInfo = new TargetInfo(MostFewestCards.MostCardsInPlay, () => ranking, () => numberOfHeroes, targetCriteria, cardInPlayCriteria);

			// storedResults is normally still empty at this point, so FirstOrDefault gives null
			// and the damage info starts with no target. If the caller passes in a list that is
			// already filled, its first card becomes the target before the search runs.
			if(damageInfo != null){
				damageInfo.Target = storedResults.FirstOrDefault();
			}

			IEnumerator findE = findTargetInfo.GetTargets(GameController, storedResults, damageInfo, evenIfCannotDealDamage, selectionType, GetCardSource(), optional, mostFewestSelectionType);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findE);
			}
			else
			{
				GameController.ExhaustCoroutine(findE);
				yield return null;
			}
		}


		/// <summary>
		/// Coroutine to identify heroes with the most cards in play
		/// </summary>
		/// <param name="storedResults"> A list for the results of the coroutine to be stored in</param>
		/// <param name="ranking"> How many heroes to select the identified things for </param>
		/// <param name="numberOfHeroes"> The number of heroes to be identified </param>
		/// <param name="heroCriteria"> A lambda expression that the heroes you are selecting must fit </param>
		/// <param name="cardCriteria"> A lambda expression that determines which cards to include in the calculation </param>
		/// <param name="evenIfCannotDealDamage"> Allows cards to be chosen even if they are immune to damage</param>
		/// <param name="mostFewestSelectionType"> Determines whether to select the most or fewest heroes in plat area. </param>
		/// <returns></returns>
		protected IEnumerator FindHeroWithMostCardsInPlay(List<TurnTaker> storedResults, int ranking = 1, int numberOfHeroes = 1, LinqTurnTakerCriteria heroCriteria = null, 
		                                                  LinqCardCriteria cardCriteria = null, bool evenIfCannotDealDamage = false, SelectionType? mostFewestSelectionType = null)
		{
			if (heroCriteria == null)
			{
				heroCriteria = new LinqTurnTakerCriteria();
			}
			if (cardCriteria == null)
			{
				cardCriteria = new LinqCardCriteria();
			}
			// If no selection type is given, the result is "most cards in play". Callers can pass
			// a fewest type here, but the comparison flag below stays true.
			if (!mostFewestSelectionType.HasValue)
			{
				mostFewestSelectionType = SelectionType.MostCardsInPlay;
			}

			IEnumerator findMostCardsInPlayE = GameController.DetermineTurnTakersWithMostOrFewest(true, 
				ranking: ranking, 
				numberOfTurnTakers: numberOfHeroes,
				ttCriteria: (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt.ToHero()) == true,
				valueFunc: (TurnTaker tt) => tt.GetCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c) == true).Count(),
				storedResults: storedResults,
				evenIfCannotDealDamage: evenIfCannotDealDamage,
				cardSource: GetCardSource(),
				mostFewestSelectionType: mostFewestSelectionType.Value);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findMostCardsInPlayE);
			}
			else
			{
				GameController.ExhaustCoroutine(findMostCardsInPlayE);
				yield return null;
			}
		}

		/// <summary>
		/// Coroutine to identify heroes with fewest cards in their play area
		/// </summary>
		/// <param name="storedResults"> A list for the results of the coroutine to be stored in</param>
		/// <param name="ranking"> How many heroes to select the identified things for </param>
		/// <param name="numberOfHeroes"> The number of heroes to be identified </param>
		/// <param name="heroCriteria"> A lambda expression that the heroes you are selecting must fit </param>
		/// <param name="cardCriteria"> A lambda expression that determines which cards to include in the calculation</param>
		/// <param name="evenIfCannotDealDamage"> Allows cards to be chosen even if they are immune to damage</param>
		/// <returns></returns>
		protected IEnumerator FindHeroWithFewestCardsInPlayArea(List<TurnTaker> storedResults, int ranking = 1, int numberOfHeroes = 1, LinqTurnTakerCriteria heroCriteria = null, LinqCardCriteria cardCriteria = null, bool evenIfCannotDealDamage = false)
		{

			if (heroCriteria == null)
			{
				heroCriteria = new LinqTurnTakerCriteria();
			}

			if (cardCriteria == null)
			{
				cardCriteria = new LinqCardCriteria();
			}

			IEnumerator findFewestCardsInPlayE = GameController.DetermineTurnTakersWithMostOrFewest(false, 
				ranking: ranking, 
				numberOfTurnTakers: numberOfHeroes,
				ttCriteria: (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt.ToHero()) == true,
				valueFunc: (TurnTaker tt) => tt.GetPlayAreaCards().Where((Card c) => c.IsAtLocationRecursive(tt.PlayArea) && cardCriteria.Criteria(c) == true).Count(),
				storedResults: storedResults,
				evenIfCannotDealDamage: evenIfCannotDealDamage,
				cardSource: GetCardSource(),
				mostFewestSelectionType: SelectionType.FewestCardsInPlayArea);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findFewestCardsInPlayE);
			}
			else
			{
				GameController.ExhaustCoroutine(findFewestCardsInPlayE);
				yield return null;
			}
		}

		/// <summary>
		/// Coroutine to identify heroes with the most cards in their hand
		/// </summary>
		/// <param name="storedResults"> A list for the results of the coroutine to be stored in</param>
		/// <param name="ranking"> How many heroes to select the identified things for </param>
		/// <param name="numberOfHeroes"> The number of heroes to be identified </param>
		/// <param name="heroCriteria"> A lambda expression that the heroes you are selecting must fit </param>
		/// <param name="cardCriteria"> A lambda expression that determines which cards to include in the calculation </param>
		/// <param name="evenIfCannotDealDamage"> Allows cards to be chosen even if they are immune to damage</param>
		/// <returns></returns>
		protected IEnumerator FindHeroWithMostCardsInHand(List<TurnTaker> storedResults, int ranking = 1, int numberOfHeroes = 1, LinqTurnTakerCriteria heroCriteria = null, LinqCardCriteria cardCriteria = null, bool evenIfCannotDealDamage = false)
		{

			if (heroCriteria == null)
			{
				heroCriteria = new LinqTurnTakerCriteria();
			}

			if (cardCriteria == null)
			{
				cardCriteria = new LinqCardCriteria();
			}

			IEnumerator findMostCardsInHandE = GameController.DetermineTurnTakersWithMostOrFewest(true, 
				ranking: ranking, 
				numberOfTurnTakers: numberOfHeroes,
				ttCriteria: (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt.ToHero()) == true,
				valueFunc: (TurnTaker tt) => tt.ToHero().Hand.Cards.Count(),
				storedResults: storedResults,
				evenIfCannotDealDamage: evenIfCannotDealDamage,
				cardSource: GetCardSource(),
				mostFewestSelectionType: SelectionType.MostCardsInHand);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findMostCardsInHandE);
			}
			else
			{
				GameController.ExhaustCoroutine(findMostCardsInHandE);
				yield return null;
			}
		}

		/// <summary>
		/// Coroutine to identify heroes with the most cards in their trash
		/// </summary>
		/// <param name="storedResults"> A list for the results of the coroutine to be stored in</param>
		/// <param name="ranking"> How many heroes to select the identified things for </param>
		/// <param name="numberOfHeroes"> The number of heroes to be identified </param>
		/// <param name="heroCriteria"> A lambda expression that the heroes you are selecting must fit </param>
		/// <param name="cardCriteria"> A lambda expression that determines which cards to include in the calculation </param>
		/// <param name="evenIfCannotDealDamage"> Allows cards to be chosen even if they are immune to damage</param>
		/// <returns></returns>
		protected IEnumerator FindHeroWithMostCardsInTrash(List<TurnTaker> storedResults, int ranking = 1, int numberOfHeroes = 1, LinqTurnTakerCriteria heroCriteria = null, LinqCardCriteria cardCriteria = null, bool evenIfCannotDealDamage = false)
		{

			if (heroCriteria == null)
			{
				heroCriteria = new LinqTurnTakerCriteria();
			}

			if (cardCriteria == null)
			{
				cardCriteria = new LinqCardCriteria();
			}

			IEnumerator findFewestCardsInHandE = GameController.DetermineTurnTakersWithMostOrFewest(true, 
				ranking: ranking, 
				numberOfTurnTakers: numberOfHeroes,
				ttCriteria: (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt.ToHero()) == true,
				valueFunc: (TurnTaker tt) => tt.Trash.Cards.Count(),
				storedResults: storedResults,
				evenIfCannotDealDamage: evenIfCannotDealDamage,
				cardSource: GetCardSource(),
				mostFewestSelectionType: SelectionType.MostCardsInTrash);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findFewestCardsInHandE);
			}
			else
			{
				GameController.ExhaustCoroutine(findFewestCardsInHandE);
				yield return null;
			}
		}
	
		
		/// <summary>
		/// Coroutine to identify heroes with the fewest cards in their play area
		/// </summary>
		/// <param name="storedResults"> A list for the results of the coroutine to be stored in</param>
		/// <param name="ranking"> How many heroes to select the identified things for </param>
		/// <param name="numberOfHeroes"> The number of heroes to be identified </param>
		/// <param name="heroCriteria"> A lambda expression that the heroes you are selecting must fit </param>
		/// <param name="cardCriteria"> A lambda expression that determines which cards to include in the calculation</param>
		/// <param name="evenIfCannotDealDamage"> Allows cards to be chosen even if they are immune to damage</param>
		/// <returns></returns>
		protected IEnumerator FindHeroWithFewestCardsInPlay(List<TurnTaker> storedResults, int ranking = 1, int numberOfHeroes = 1, LinqTurnTakerCriteria heroCriteria = null, LinqCardCriteria cardCriteria = null, bool evenIfCannotDealDamage = false)
		{

			if (heroCriteria == null)
			{
				heroCriteria = new LinqTurnTakerCriteria();
			}

			if (cardCriteria == null)
			{
				cardCriteria = new LinqCardCriteria();
			}

			IEnumerator findFewestCardsInHandE = GameController.DetermineTurnTakersWithMostOrFewest(false, 
				ranking: ranking, 
				numberOfTurnTakers: numberOfHeroes,
				ttCriteria: (TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(tt.ToHero()) == true,
				valueFunc: (TurnTaker tt) => tt.GetCardsWhere((Card c) => c.IsInPlay && cardCriteria.Criteria(c) == true).Count(),
				storedResults: storedResults,
				evenIfCannotDealDamage: evenIfCannotDealDamage,
				cardSource: GetCardSource(),
				mostFewestSelectionType: SelectionType.FewestCardsInPlay);

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(findFewestCardsInHandE);
			}
			else
			{
				GameController.ExhaustCoroutine(findFewestCardsInHandE);
				yield return null;
			}
		}	

		#endregion // Hero and Environment Target Manipulation

		#region Card Manipulation
		protected IEnumerator DestroyCard(Card cardToDestroy, bool optional = false, List<DestroyCardAction> storedResults = null, string overrideOutput = null, IEnumerable<Card> associatedCards = null, Card responsibleCard = null, Location overrideDestroyLocation = null, Func<IEnumerator> postDestroyAction = null)
		{
			IEnumerator destroyE;
			// Only the optional path passes a decision maker and the associated cards. The
			// mandatory path drops associatedCards and destroys the card without asking.
			if(optional)
			{
				destroyE = GameController.DestroyCard(DecisionMaker, GameController.FindCardController(cardToDestroy), optional, storedResults, overrideOutput, associatedCards, responsibleCard, overrideDestroyLocation, postDestroyAction, GetCardSource());
			}
			else
			{
				destroyE = GameController.DestroyCard(GameController.FindCardController(cardToDestroy), storedResults, overrideOutput, null, null, responsibleCard, overrideDestroyLocation, postDestroyAction, GetCardSource());
			}
			
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(destroyE);
			}
			else
			{
				GameController.ExhaustCoroutine(destroyE);
				yield return null;
			}
		}

		/// <summary>
		/// A two-part coroutine for destroying cards that match a linqCardCriteria
		/// </summary>
		/// <param name="decisionMaker">The hero making the destroy decision (if necessary)</param>
		/// <param name="cardsToDestroy">The Linq card criteria of the cards to be destroyed</param>
		/// <param name="autoDecide">An optional bool to determine whether the decisionMaker will have the opportunity to decide which cards to destroy if multiple are destroyable</param>
		/// <param name="storedResults">An optional list to store the results of destroying card in</param>
		/// <param name="showOutput">Determines whether GameController shows output messages for cards that will be destroyed.</param>
		protected IEnumerator DestroyCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardsToDestroy, bool autoDecide = false, List<DestroyCardAction> storedResults = null, bool? showOutput = null, Func<bool> cancelDecisionsIfTrue = null)
		{
			// Whether a player chooses among the matching cards depends on autoDecide.
			// cancelDecisionsIfTrue is checked by GameController between destructions.
			IEnumerator destroyCardsE = GameController.DestroyCards(decisionMaker, cardsToDestroy, autoDecide, storedResults, showOutput, cancelDecisionsIfTrue, GetCardSource());
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(destroyCardsE);
			}
			else
			{
				GameController.ExhaustCoroutine(destroyCardsE);
				yield return null;
			}
		}
		#endregion //Card Manipulation
	}
}
