/*
 * Wraps GameController actions in protected coroutine helpers that card controllers call. Each
 * helper builds the engine's enumerator, usually tagged with this card's CardSource from
 * GetCardSource. It then either yields it through GameController.StartCoroutine when
 * UseUnityCoroutines is set, or runs it to completion with ExhaustCoroutine and yields null once.
 * A few helpers add logic of their own: defaulting the drawing hero, building an active-hero
 * filter, checking the current phase before adding actions, filtering next-to destinations with a
 * trash fallback, and asking yes or no before a redirect. Results reach callers through the
 * caller-supplied storedResults-style lists, and nothing runs until the returned enumerator is
 * iterated or started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Game = Handelabra.Sentinels.Engine.Model.Game;

namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Represents the decision rules for a card.
    /// (Cards are 'played', which changes their state and makes them appear on the
    /// battlefield.)
    /// </summary>
    public partial class CardController
    {
        //instructs the player to destroy X cards that are selected by criteria
        protected IEnumerator DestroyCards(HeroTurnTakerController decisionMaker, Func<Card, bool> cardsToDestroy, bool autoDecide = false, List<DestroyCardAction> storedResults = null, bool? showOutput = null, Func<bool> cancelDecisionsIfTrue = null)
        {
            // Wraps the predicate in a LinqCardCriteria and delegates to the DestroyCards overload
            // that takes criteria, passing every other argument through unchanged.
            IEnumerator destroyCardsE = DestroyCards(decisionMaker, new LinqCardCriteria(cardsToDestroy), autoDecide, storedResults, showOutput, cancelDecisionsIfTrue);
            // The same two-way branch recurs in nearly every helper below. Under Unity the inner
            // enumerator goes to the engine's StartCoroutine and is yielded, so the caller waits
            // on it. Otherwise ExhaustCoroutine drives it to the end synchronously before this
            // method yields.
            if (UseUnityCoroutines) {
                yield return this.GameController.StartCoroutine(destroyCardsE);
            } else {
                this.GameController.ExhaustCoroutine(destroyCardsE);
                // In the synchronous path the work is already finished here, so the caller sees
                // exactly one step from this iterator.
                yield return null;
            }
        }

        //discard a card from play or from hand
        //by default will discard from the player's hand
        protected IEnumerator DiscardCard(HeroTurnTakerController player, Card cardToDiscard, IEnumerable<IDecision> decisionSources, TurnTaker responsibleTurnTaker = null)
        {
            // The card source marks this card as the cause of the discard, and
            // responsibleTurnTaker stays null unless the caller supplies one.
            IEnumerator discardCardE = this.GameController.DiscardCard(player, cardToDiscard, decisionSources, responsibleTurnTaker, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCardE);
                yield return null;
            }
        }

        //instructs the player to discard X cards that are selected by criteria
        //by default will discard from the player's hand
        protected IEnumerator DiscardCards(HeroTurnTakerController decisionMaker, LinqCardCriteria cardCriteria, List<DiscardCardAction> storedResults = null)
        {
            // Criteria decide which cards qualify. storedResults, if given, receives the
            // DiscardCardAction records that GameController adds.
            IEnumerator discardCardE = this.GameController.DiscardCards(decisionMaker, cardCriteria, storedResults, true, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCardE);
                yield return null;
            }
        }

        //discard the given cards
        protected IEnumerator DiscardCards(HeroTurnTakerController decisionMaker, IEnumerable<Card> cardsToDiscard, List<DiscardCardAction> storedResults = null)
        {
            // This overload discards an explicit set of cards, so no filter is built; the decision
            // maker and card source pass straight through.
            IEnumerator discardCardE = this.GameController.DiscardCards(decisionMaker, cardsToDiscard, storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(discardCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(discardCardE);
                yield return null;
            }
        }

        /// <summary>
        /// Yields once and finishes, giving callers a coroutine with no effect where one is
        /// required.
        /// </summary>
        protected IEnumerator DoNothing()
        {
            //Do nothing
            yield return null;
        }

        //return information about what an action intends to do
        protected IEnumerator DoPretendAction(GameAction action)
        {
            // The action object is passed as is to GameController.DoPretendAction, with no card
            // source attached.
            IEnumerator pretendE = this.GameController.DoPretendAction(action);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(pretendE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(pretendE);
                yield return null;
            }
        }

        //instructs the player to draw a card.
        //Defaults to the hero of this card's turn taker.
        protected IEnumerator DrawCard(HeroTurnTaker hero = null, bool optional = false, List<DrawCardAction> cardsDrawn = null, bool allowAutoDraw = true)
        {
            // Only a hero turn taker substitutes itself when no hero is given. For a non-hero
            // card, hero stays null and null is what GameController.DrawCard receives.
            if (hero == null && this.TurnTaker.IsHero)
            {
                hero = this.TurnTaker.ToHero();
            }

            // cardsDrawn, if supplied, collects the DrawCardAction records. optional and
            // allowAutoDraw pass through untouched.
            IEnumerator drawCardE = this.GameController.DrawCard(hero, optional, cardsDrawn, allowAutoDraw, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawCardE);
                yield return null;
            }
        }

        //instructs the heroes matching the criteria to draw a card
        protected IEnumerator DrawCard(LinqTurnTakerCriteria heroCriteria, bool optional = false, int? requiredDecisions = null, bool allowAutoDecide = true, List<DrawCardAction> storedResults = null, bool allowAutoDrawOrder = true, IEnumerable<DealDamageAction> dealDamageInfo = null)
        {
            // DecisionMaker chooses among the turn takers matching heroCriteria. A null
            // requiredDecisions leaves the required count to GameController.
            IEnumerator drawCardE = this.GameController.DrawCard(DecisionMaker, heroCriteria, optional, requiredDecisions, allowAutoDecide, storedResults, allowAutoDrawOrder, dealDamageInfo, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawCardE);
                yield return null;
            }
        }

        //instructs each active hero to draw a card
        protected IEnumerator EachPlayerDrawsACard(Func<HeroTurnTaker, bool> heroCriteria = null, bool optional = false, bool allowAutoDraw = true, List<DrawCardAction> storedResults = null, bool allowAutoDrawOrder = true)
        {

            // A null filter becomes accept-all, so the combined lambda below can call heroCriteria
            // without a null check.
            if (heroCriteria == null)
            {
                heroCriteria = (HeroTurnTaker h) => { return true; };
            }

            // Incapacitated or out-of-game heroes are excluded before the caller's filter runs, so
            // that filter only ever sees active heroes. For example, with three heroes, one
            // incapacitated, and no filter, two turn takers match. The string is the description
            // used for the criteria.
            LinqTurnTakerCriteria playerCriteria = new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame && heroCriteria(tt.ToHero()), "active heroes");

            // requiredDecisions stays null for a mandatory draw. When optional it becomes 0, so no
            // hero is forced to accept the draw.
            int? requiredDecisions = null;
            if (optional)
            {
                requiredDecisions = 0;
            }
            // Routes through the criteria-based DrawCard overload above, which adds DecisionMaker
            // and the card source. Note that allowAutoDraw lands in that overload's
            // allowAutoDecide slot.
            IEnumerator drawCardE = DrawCard(playerCriteria, optional, requiredDecisions, allowAutoDraw, storedResults, allowAutoDrawOrder);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(drawCardE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(drawCardE);
                yield return null;
            }
        }

        /// <summary>
        /// Each hero matching heroCriteria draws numberOfCards. upTo and stopCondition let the draw
        /// stop short, under GameController's rules.
        /// </summary>
        protected IEnumerator EachPlayerDrawsCards(LinqTurnTakerCriteria heroCriteria, int numberOfCards, bool optional, bool upTo = false, bool allowAutoDecide = true, List<DrawCardAction> storedResults = null, Func<bool> stopCondition = null, bool canAutoDraw = true, bool allowAutoDrawOrder = true, IEnumerable<DealDamageAction> dealDamageInfo = null)
        {

            // Arguments are reordered to fit GameController.DrawCards: canAutoDraw precedes
            // stopCondition there, and the card source goes last positionally.
            IEnumerator e = this.GameController.DrawCards(heroCriteria, numberOfCards, optional, upTo, allowAutoDecide, storedResults, canAutoDraw, stopCondition, allowAutoDrawOrder, dealDamageInfo, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Single-hero form: the given hero draws numberOfCards, and storedResults gathers each
        /// DrawCardAction if supplied.
        /// </summary>
        protected IEnumerator DrawCards(HeroTurnTakerController hero, int numberOfCards, bool optional = false, bool upTo = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, Func<bool> stopCondition = null)
        {
            // stopCondition is passed uncalled, so GameController decides when to consult it
            // between draws.
            IEnumerator e = this.GameController.DrawCards(hero, numberOfCards, optional, upTo, storedResults, allowAutoDraw, stopCondition, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Makes the same GameController.DrawCards call as the overload above, but optional
        /// defaults to false and the parameters are ordered differently, so callers can rely on
        /// named defaults.
        /// </summary>
        protected IEnumerator EachPlayerDrawsCards(LinqTurnTakerCriteria heroes, int numberOfCards, int? requiredDraws = null, bool optional = false, bool upTo = false, bool allowAutoDecide = true, List<DrawCardAction> storedResults = null, bool canAutoDraw = true, Func<bool> stopCondition = null, bool allowAutoDrawOrder = true, IEnumerable<DealDamageAction> dealDamageInfo = null)
        {
            IEnumerator e = this.GameController.DrawCards(heroes, numberOfCards, optional, upTo, allowAutoDecide, storedResults, canAutoDraw, stopCondition, allowAutoDrawOrder, dealDamageInfo, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        //flip the given card
        protected IEnumerator FlipCard(CharacterCardController cardToFlip, GameAction actionSource = null, bool treatAsPlayed = false, bool treatAsPutIntoPlay = false)
        {
            // The flip can be tied to the action that caused it through actionSource. The treat-as
            // flags tell GameController whether the flip counts as playing or putting into play.
            IEnumerator flipE = this.GameController.FlipCard(cardToFlip, treatAsPlayed, treatAsPutIntoPlay, actionSource, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(flipE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(flipE);
                yield return null;
            }
        }

        protected IEnumerator FlipCard(Card cardToFlip, bool treatAsPlayed = false, bool treatAsPutIntoPlay = false)
        {
            // Resolves the card's controller with FindCardController before flipping, and no
            // action source is attached in this overload.
            IEnumerator flipE = this.GameController.FlipCard(FindCardController(cardToFlip), treatAsPlayed, treatAsPutIntoPlay, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(flipE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(flipE);
                yield return null;
            }
        }

        //the given card gains HP
        protected IEnumerator GainHP(Card hpGainer, int amount)
        {
            // Heals a single card by a fixed amount chosen by the caller.
            IEnumerator gainHpE = this.GameController.GainHP(hpGainer, amount, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gainHpE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gainHpE);
                yield return null;
            }
        }

        //the given card gains HP
        protected IEnumerator GainHP(Card hpGainer, Func<int> dynamicAmount)
        {
            // amount is passed as null and the function is passed uncalled, so the healed amount
            // is not fixed by this method.
            IEnumerator gainHpE = this.GameController.GainHP(hpGainer, null, dynamicAmount, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gainHpE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gainHpE);
                yield return null;
            }
        }

        //Select some cards that have the given criteria and have them all gain some amount of HP.
        protected IEnumerator GainHP(HeroTurnTakerController decider, Func<Card, bool> criteria, int amount, int? numberOfCardsToHeal = null, bool optional = false, int? requiredDecisions = null, List<SelectCardDecision> storedResults = null)
        {
            // decider picks cards matching criteria, and each picked card gains the same amount.
            // numberOfCardsToHeal, optional and requiredDecisions shape how many must or may be
            // chosen, and storedResults receives the SelectCardDecision records.
            IEnumerator gainHpE = this.GameController.GainHP(decider, criteria, amount, numberOfCardsToHeal, optional, requiredDecisions, storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gainHpE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gainHpE);
                yield return null;
            }
        }

        //Select some cards that have the given criteria and have each gain an amount of HP based on the card.
        protected IEnumerator GainHP(HeroTurnTakerController decider, Func<Card, bool> criteria, Func<Card, int> amountBasedOnTarget, Func<int> numberOfCardsToHeal = null, bool optional = false, int? requiredDecisions = null, List<SelectCardDecision> storedResults = null)
        {
            // Same selection as above, but each target's gain comes from amountBasedOnTarget and
            // the card count is itself a function, both handed to GameController uncalled.
            IEnumerator gainHpE = this.GameController.GainHP(decider, criteria, amountBasedOnTarget, numberOfCardsToHeal, optional, requiredDecisions, storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(gainHpE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(gainHpE);
                yield return null;
            }
        }

        //immediately ends the turn of the given turn taker
        protected IEnumerator ImmediatelyEndTurn(TurnTakerController ttc)
        {
            // Passes the turn taker's controller and this card's source to
            // GameController.ImmediatelyEndTurn.
            IEnumerator skipE = this.GameController.ImmediatelyEndTurn(ttc, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(skipE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(skipE);
                yield return null;
            }
        }

        //discards all the cards in hand of the specified player
        protected IEnumerator DiscardHand(HeroTurnTakerController hero, bool optional = false, List<DiscardCardAction> storedResults = null)
        {
            // optional lets the player decline the whole discard, and storedResults, if supplied,
            // gathers one DiscardCardAction per card reported by GameController.
            IEnumerator e = this.GameController.DiscardHand(hero, optional, storedResults, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        //makes the target immune to the given damage
        protected IEnumerator ImmuneToDamage(DealDamageAction action)
        {
            // Acts on an existing DealDamageAction, so it is meant to be called while that damage
            // is being resolved.
            IEnumerator immuneE = this.GameController.ImmuneToDamage(action, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(immuneE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(immuneE);
                yield return null;
            }
        }

        /// <summary>
        /// This card wants to increase the amount of damage some other card deals.
        /// </summary>
        /// <param name="dealDamage"></param>
        /// <param name="amountToIncrease"></param>
        /// <param name="isNemesisEffect"></param>
        /// <returns></returns>
        protected IEnumerator IncreaseDamage(DealDamageAction dealDamage, int amountToIncrease, bool isNemesisEffect = false)
        {
            // isNemesisEffect is forwarded to GameController so that the increase can be flagged
            // as coming from a nemesis effect.
            IEnumerator increaseDamageEnumerator = this.GameController.IncreaseDamage(dealDamage, amountToIncrease, isNemesisEffect, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(increaseDamageEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(increaseDamageEnumerator);
                yield return null;
            }
        }

        /// <summary>
        /// This card wants to increase the amount of damage some other card deals.
        /// </summary>
        /// <param name="dealDamage">The damage to increase.</param>
        /// <param name="dynamicAmountToIncrease">How much to increase the damage by.</param>
        /// <returns></returns>
        protected IEnumerator IncreaseDamage(DealDamageAction dealDamage, Func<DealDamageAction, int> dynamicAmountToIncrease)
        {
            // The function receives the DealDamageAction, so the increase can depend on that
            // damage's source, target or amount at the moment GameController evaluates it.
            IEnumerator increaseDamageEnumerator = this.GameController.IncreaseDamage(dealDamage, dynamicAmountToIncrease, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(increaseDamageEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(increaseDamageEnumerator);
                yield return null;
            }
        }

        /// <summary>
        /// Increase the amount some target is healed for
        /// </summary>
        /// <param name="gainHP"></param>
        /// <param name="amountToIncrease"></param>
        /// <returns></returns>
        protected IEnumerator IncreaseHPGain(GainHPAction gainHP, int amountToIncrease)
        {
            // Modifies an in-progress GainHPAction rather than starting a new heal.
            IEnumerator e = this.GameController.IncreaseHPGain(gainHP, amountToIncrease, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Reduce the amount some target is healed for
        /// </summary>
        /// <param name="gainHP"></param>
        /// <param name="amountToReduce"></param>
        /// <returns></returns>
        protected IEnumerator ReduceHPGain(GainHPAction gainHP, int amountToReduce)
        {
            // Mirror of IncreaseHPGain. Whether the gain can drop below zero is decided by
            // GameController.ReduceHPGain.
            IEnumerator e = this.GameController.ReduceHPGain(gainHP, amountToReduce, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// This card will increase the number of actions allowed in the given turn phase
        /// </summary>
        /// <param name="turnPhase"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        protected IEnumerator IncreasePhaseActionCount(TurnPhase turnPhase, int amount)
        {
            // The increase applies to the given TurnPhase object, which need not be the active
            // one.
            IEnumerator increaseE = this.GameController.IncreasePhaseActionCount(turnPhase, amount, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(increaseE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(increaseE);
                yield return null;
            }
        }

        /// <summary>
        /// Add extra actions if the given phase is going on right now, and belongs to a turn taker matching the criteria
        /// </summary>
        /// <param name="turnTakerCriteria"></param>
        /// <param name="phase"></param>
        /// <param name="amount"></param>
        /// <param name="wasIncreased"></param>
        /// <returns></returns>
        protected IEnumerator IncreasePhaseActionCountIfInPhase(Func<TurnTaker, bool> turnTakerCriteria, Phase phase, int amount, List<bool> wasIncreased = null)
        {
            // Reads the active phase once. A null value means no phase is running, and that fails
            // the check below.
            TurnPhase turnPhase = this.GameController.ActiveTurnPhase;
            // All three conditions must hold: a phase exists, its kind equals phase, and its owner
            // passes turnTakerCriteria. For example, during a hero's phase with a criteria
            // accepting only villain turn takers, nothing is added.
            if (turnPhase != null && turnPhase.Phase == phase && turnTakerCriteria(turnPhase.TurnTaker))
            {
                // Re-reads ActiveTurnPhase rather than using the local variable. Both refer to the
                // same phase unless the active phase changed between the two reads.
                IEnumerator increaseE = IncreasePhaseActionCount(this.GameController.ActiveTurnPhase, amount);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(increaseE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(increaseE);
                    yield return null;
                }

                // Each call adds exactly one entry to wasIncreased: true after the increase here,
                // or false on the other path. Callers can therefore test the last entry to learn
                // whether actions were added.
                if (wasIncreased != null)
                {
                    wasIncreased.Add(true);
                }
            }
            else if (wasIncreased != null)
            {
                wasIncreased.Add(false);
            }
        }

        //moves the card to the given location
        //by default, will place as the top card of the new location
        protected IEnumerator MoveCard(Card cardToMove, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool nullCardSource = false, bool playCardIfMovingToPlayArea = true, bool showMessage = false, IEnumerable<IDecision> decisionSources = null, TurnTaker responsibleTurnTaker = null, List<MoveCardAction> storedResults = null, bool evenIfIndestructible = false, bool flipFaceDown = false, bool isDiscard = false)
        {
            // With nullCardSource set, the move carries no card source, so it is not attributed to
            // this card.
            CardSource cardSource = nullCardSource ? null : GetCardSource();
            // This card's TurnTakerController makes the move. Named arguments keep the many
            // optional flags aligned with GameController.MoveCard's signature.
            IEnumerator moveCardEnumerator = this.GameController.MoveCard(this.TurnTakerController, cardToMove, destination, toBottom, isPutIntoPlay, playCardIfMovingToPlayArea, showMessage: showMessage, decisionSources: decisionSources, responsibleTurnTaker: responsibleTurnTaker, storedResults: storedResults, evenIfIndestructible: evenIfIndestructible, flipFaceDown: flipFaceDown, isDiscard: isDiscard, cardSource: cardSource);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(moveCardEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(moveCardEnumerator);
                yield return null;
            }
        }

        /// <summary>
        /// Move all cards in the given List of cards to the new destination.
        /// Cards start in the given order.
        /// </summary>
        /// <param name="cardsToMove"></param>
        /// <param name="destination"></param>
        /// <param name="playIfMovingToPlayArea"></param>
        /// <param name="storedResults"></param>
        /// <param name="responsibleTurnTaker"></param>
        /// <param name="showIndividualMessages"></param>
        /// <returns></returns>
        protected IEnumerator MoveCards(IEnumerable<Card> cardsToMove, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<Card> storedResults = null, TurnTaker responsibleTurnTaker = null, bool showIndividualMessages = false, bool isDiscard = false)
        {
            // storedResults is filled with the requested cards before the move runs, so it lists
            // what was asked to move, not what actually moved. Any card whose move fails still
            // appears in it.
            if (storedResults != null)
            {
                storedResults.AddRange(cardsToMove);
            }

            // Cards are passed in the caller's order together with this card's
            // TurnTakerController. toBottom, the play flags and isDiscard are forwarded
            // positionally.
            IEnumerator move = this.GameController.MoveCards(this.TurnTakerController, cardsToMove, destination, toBottom, isPutIntoPlay, playIfMovingToPlayArea, responsibleTurnTaker, showIndividualMessages, isDiscard, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(move);
            }
            else
            {
                this.GameController.ExhaustCoroutine(move);
                yield return null;
            }
        }

        protected IEnumerator MoveCards(HeroTurnTakerController hero, LinqCardCriteria cardCriteria, Func<Card, Location> locationBasedOnCard, bool toBottom = false, SelectionType selectionType = SelectionType.MoveCard, int? numberOfCards = null, bool optional = false, int? requiredDecisions = null, bool allowAutoDecide = true, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<SelectCardDecision> storedResults = null, Func<int> dynamicNumberOfCards = null, bool autoDecide = false, MoveCardDisplay display = MoveCardDisplay.None)
        {
            // A player-driven move: hero picks cards matching cardCriteria, and
            // locationBasedOnCard gives each picked card its own destination. numberOfCards, or
            // dynamicNumberOfCards when supplied, bounds how many cards are picked.
            IEnumerator move = this.GameController.MoveCards(hero, cardCriteria, locationBasedOnCard, toBottom, selectionType, numberOfCards, optional, requiredDecisions, allowAutoDecide, isPutIntoPlay, playIfMovingToPlayArea, storedResults, dynamicNumberOfCards, autoDecide, display, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(move);
            }
            else
            {
                this.GameController.ExhaustCoroutine(move);
                yield return null;
            }
        }

        /// <summary>
        /// Moves cards from the origin location to the destination location.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        protected IEnumerator MoveCards(Location origin, Location destination, int? numberOfCards = null, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, List<MoveCardAction> storedResults = null, TurnTaker responsibleTurnTaker = null, bool showIndividualMessages = false, bool isDiscard = false)
        {
            // A location-to-location move. A null numberOfCards leaves the count to
            // GameController, and storedResults receives the MoveCardAction records.
            IEnumerator move = this.GameController.MoveCards(this.TurnTakerController, origin, destination, numberOfCards, toBottom, isPutIntoPlay, playIfMovingToPlayArea, responsibleTurnTaker, showIndividualMessages, isDiscard, storedResults, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(move);
            }
            else
            {
                this.GameController.ExhaustCoroutine(move);
                yield return null;
            }
        }

        // Find cards in play to move this card next to. If there are no options, offers its owner's trash instead.
        protected IEnumerator SelectCardThisCardWillMoveNextTo(LinqCardCriteria cardCriteria, List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources)
        {
            // Default filter: any card in play with game text other than this one.
            if (cardCriteria == null)
            {
                cardCriteria = new LinqCardCriteria(c => c.IsInPlayAndHasGameText && c != Card);
            }

            // The caller's criteria are wrapped, not replaced. Every candidate must also be in
            // play with game text, be a different card, accept this card next to it according to
            // its own controller, and be visible to this card's source. The description and prefix
            // and suffix flags are copied, so prompts use the caller's wording.
            LinqCardCriteria fullCriteria = new LinqCardCriteria((Card c) => c.IsInPlayAndHasGameText && c != Card && cardCriteria.Criteria(c) && this.GameController.FindCardController(c).CanOtherCardGoNextToThisCard(this.Card) && this.GameController.IsCardVisibleToCardSource(c, GetCardSource()), cardCriteria.Description, cardCriteria.UseCardsSuffix, cardCriteria.UseCardsPrefix);

            // Each matching card becomes a destination at its NextToLocation. The select is lazy,
            // so Count and the later selection each enumerate and build fresh MoveCardDestination
            // objects.
            IEnumerable<MoveCardDestination> destinations = from t in this.GameController.FindCardsWhere(fullCriteria, true) select new MoveCardDestination(t.NextToLocation);

            // With at least one candidate, the player picks a destination. isPutIntoPlay and
            // decisionSources pass through, and storedResults receives the choice.
            if (destinations.Count() > 0)
            {
                IEnumerator moveE = this.SelectMoveCardDestination(this.HeroTurnTakerController, Card, destinations, storedResults, isPutIntoPlay, false, decisionSources);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(moveE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(moveE);
                    yield return null;
                }
            }
            else
            {
                // With no candidates, a high-priority message naming the criteria description,
                // this card's title and its owner is sent first.
                IEnumerator messageE = this.GameController.SendMessageAction("There are no " + fullCriteria.GetDescription() + " in play to put " + this.Card.Title + " next to. Moving it to " + Card.Owner.Name + "'s trash.", Priority.High, GetCardSource(), null, true);
                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageE);
                    yield return null;
                }
                // Only a destination is recorded here, namely this TurnTaker's trash. The card is
                // not moved in this method, and nothing is recorded when storedResults is null.
                if (storedResults != null) storedResults.Add(new MoveCardDestination(TurnTaker.Trash));
            }
        }

        //instructs the player to play the card
        protected IEnumerator PlayCard(Card cardToPlay, bool isPutIntoPlay = false, List<bool> wasCardPlayed = null, bool optional = false, Location overridePlayLocation = null, bool evenIfAlreadyInPlay = false, List<PlayCardAction> storedResults = null)
        {
            // wasCardPlayed and storedResults are filled by GameController. overridePlayLocation
            // and evenIfAlreadyInPlay adjust where and whether the card is played.
            IEnumerator playCardEnumerator = this.GameController.PlayCard(this.TurnTakerController, cardToPlay, isPutIntoPlay, wasCardPlayed, optional, overridePlayLocation, evenIfAlreadyInPlay: evenIfAlreadyInPlay, storedResults: storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(playCardEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(playCardEnumerator);
                yield return null;
            }
        }

        //prevents the action of the given turn phase
        protected IEnumerator PreventPhaseAction(TurnPhase turnPhase, bool showMessage = false)
        {
            // showMessage controls whether the prevention is announced.
            IEnumerator preventE = this.GameController.PreventPhaseAction(turnPhase, showMessage, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(preventE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(preventE);
                yield return null;
            }
        }

        //redirect damage to the given target
        protected IEnumerator RedirectDamage(DealDamageAction dealDamage, Card newTarget, bool optional = false)
        {
            // Damage that cannot be dealt, or whose amount is zero or less, is left alone: there
            // is no prompt and no redirect.
            if (dealDamage.CanDealDamage && dealDamage.Amount > 0)
            {
                // Starts as true, so a non-optional call always redirects. Only the optional path
                // can set it to false.
                bool damageRedirected = true;
                if (optional)
                {
                    List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
                    // HeroTurnTakerController answers, with newTarget and the pending damage shown
                    // as context for the choice.
                    IEnumerator yesNoE = this.MakeYesNoCardDecision(this.HeroTurnTakerController, SelectionType.RedirectDamage, newTarget, dealDamage, storedResults);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(yesNoE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(yesNoE);
                        yield return null;
                    }

                    // The redirect goes ahead only when DidPlayerAnswerYes finds a yes in
                    // storedResults.
                    if (DidPlayerAnswerYes(storedResults))
                    {
                        damageRedirected = true;
                    }
                    else
                    {
                        damageRedirected = false;
                    }
                }
                if (damageRedirected)
                {
                    // The same DealDamageAction is retargeted to newTarget rather than new damage
                    // being created.
                    IEnumerator redirectE = this.GameController.RedirectDamage(dealDamage, newTarget, GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(redirectE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(redirectE);
                        yield return null;
                    }
                }
            }
        }

        //reduce the damage by the given amount
        protected IEnumerator ReduceDamage(DealDamageAction dealDamage, int amountToReduce, ITrigger triggerSource)
        {
            // triggerSource identifies the trigger doing the reducing and is passed to
            // GameController along with this card's source.
            IEnumerator reduceDamageEnumerator = this.GameController.ReduceDamage(dealDamage, amountToReduce, triggerSource, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reduceDamageEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reduceDamageEnumerator);
                yield return null;
            }
        }

        /// <summary>This card wants to reduce the amount of damage another card does.
        /// </summary>
        /// <param name="dealDamage">The damage to reduce.</param>
        /// <param name="dynamicAmountToReduce">How much to reduce the damage by.</param>
        /// <param name="triggerSource">Who/what is reducing the damage</param>
        /// <returns></returns>
        protected IEnumerator ReduceDamage(DealDamageAction dealDamage, Func<DealDamageAction, int> dynamicAmountToReduce, ITrigger triggerSource)
        {
            // The function receives the damage action, so the reduction can depend on its current
            // details when GameController evaluates it.
            IEnumerator reduceDamageEnumerator = this.GameController.ReduceDamage(dealDamage, dynamicAmountToReduce, triggerSource, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reduceDamageEnumerator);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reduceDamageEnumerator);
                yield return null;
            }
        }

        //make the given damage unable to be reduced
        protected IEnumerator MakeDamageIrreducible(DealDamageAction dealDamage)
        {
            // Marks the action so later reductions do not apply to it.
            IEnumerator e = this.GameController.MakeDamageIrreducible(dealDamage, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        //Sets up a damage action to be unincreasable. Use this when you don't want
        //other cards to automatically add to the damage
        protected IEnumerator MakeDamageUnincreasable(DealDamageAction dealDamage)
        {
            // Marks the action so later increases do not apply to it.
            IEnumerator e = this.GameController.MakeDamageUnincreasable(dealDamage, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        //Sets up a damage action to be unredirectable. Use this when you don't want
        //other cards to automatically redirect the damage
        protected IEnumerator MakeDamageNotRedirectable(DealDamageAction dealDamage)
        {
            // Marks the action so later redirects do not move it to another target.
            IEnumerator e = this.GameController.MakeDamageNotRedirectable(dealDamage, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(e);
            }
            else
            {
                this.GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        //decrease the number of action on a phase by the given amount
        protected IEnumerator ReducePhaseActionCount(TurnPhase turnPhase, int amount)
        {
            // Counterpart of IncreasePhaseActionCount. How far the count can fall is left to
            // GameController.ReducePhaseActionCount.
            IEnumerator reduceE = this.GameController.ReducePhaseActionCount(turnPhase, amount, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(reduceE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(reduceE);
                yield return null;
            }
        }
    }   

}
