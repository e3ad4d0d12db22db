/*
 * Attaches to a chosen target and alters each damage event that target deals: its damage type
 * changes, and a player choice raises or lowers the amount by 1. The card is destroyed when that
 * target leaves play. The amount trigger fires during the engine's pretend passes as well as real
 * resolution, so the choice made in a pretend pass is stored and replayed on the real event.
 * DealDamageAction, SelectFunctionDecision and Target carry that state between passes and are
 * cleared after every non-pretend run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheVisionary
{
    public class TwistTheEtherCardController : CardController
    {
        //=====================================================
        // PLAY NEXT TO A TARGET: Change the type of damage
        //  dealt by that target, and increase or reduce that
        //  damage by 1.
        // When that target leaves play, destroy this card.
        //=====================================================

        private ITrigger _modifyDamageTrigger;
        /// <summary>
        /// The damage event being handled; IncreaseFunction and ReduceFunction read it here because
        /// Function delegates take no arguments.
        /// </summary>
        private DealDamageAction DealDamageAction { get; set; }
        /// <summary>
        /// The choice made during a pretend pass, replayed when the real pass arrives.
        /// </summary>
        private SelectFunctionDecision SelectFunctionDecision { get; set; }
        /// <summary>
        /// The damage target at the time the choice was made; a real pass reuses the stored choice
        /// only when its target matches this one.
        /// </summary>
        private Card Target { get; set; }

        public TwistTheEtherCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            AllowFastCoroutinesDuringPretend = false;
            RunModifyDamageAmountSimulationForThisCard = false;
        }

        public override void AddTriggers()
        {
            // Like every Before trigger it also fires during the pretend passes of damage
            // previews, and the damage type is chosen there as well.
            AddTrigger(new ChangeDamageTypeTrigger(GameController, (DealDamageAction dd) => IsThisCardNextToCard(dd.DamageSource), SelectDamageTypeForDealDamageAction, new TriggerType[] { TriggerType.ChangeDamageType }, null, cardSource: GetCardSource()));
            // The returned trigger is stored so ReduceFunction can pass it along with the
            // reduction.
            _modifyDamageTrigger = AddTrigger((DealDamageAction dealDamage) => IsThisCardNextToCard(dealDamage.DamageSource), ModifyDamageAmountResponse, TriggerType.ModifyDamageAmount, TriggerTiming.Before);
            AddIfTheCardThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();      // Destroy this card when target is destroyed                         
        }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Any target may be chosen, character cards included.
            IEnumerator moveE = this.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget, "targets"), storedResults, isPutIntoPlay, decisionSources);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveE);
                yield return null;
            }
            yield break;
        }

        private IEnumerator IncreaseFunction()
        {
            // Raises the stored damage action by 1; it relies on ModifyDamageAmountResponse having
            // set DealDamageAction first.
            IEnumerator increaseE = this.IncreaseDamage(this.DealDamageAction, 1, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(increaseE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(increaseE);
                yield return null;
            }
            yield break;
        }

        private IEnumerator ModifyDamageAmountResponse(DealDamageAction dealDamage)
        {
            // Set before any choice so either function, chosen now or replayed later, acts on the
            // current event.
            this.DealDamageAction = dealDamage;

            // A prompt appears in every pretend pass. In a real pass it appears only when the
            // target differs from the stored one, for example when no pretend pass ran and Target
            // is still null.
            if (this.GameController.PretendMode || dealDamage.Target != this.Target)
            {
                var Functions = new[] { new Function(this.HeroTurnTakerController, "Increase by 1", SelectionType.IncreaseDamage, this.IncreaseFunction), new Function(this.HeroTurnTakerController, "Reduce by 1", SelectionType.ReduceDamageTaken, this.ReduceFunction) };
                List<SelectFunctionDecision> selectFunction = new List<SelectFunctionDecision>();
                IEnumerator selectFunctionE = base.SelectAndPerformFunction(base.HeroTurnTakerController, Functions, false, selectFunction, dealDamage);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectFunctionE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectFunctionE);
                    yield return null;
                }
                if (selectFunction.Count() > 0)
                {
                    // The decision is kept for the real pass; in pretend mode the fields survive
                    // because the cleanup below only runs outside pretend.
                    this.SelectFunctionDecision = selectFunction.FirstOrDefault();
                }
                this.Target = dealDamage.Target;
            }
            else if (this.SelectFunctionDecision != null && this.SelectFunctionDecision.SelectedFunction != null)
            {
                // Replays the stored function against the current event, now held in
                // DealDamageAction, so the real damage gets the pretend-time choice without a new
                // prompt.
                IEnumerator functionE = this.SelectFunctionDecision.SelectedFunction.FunctionToExecute();
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(functionE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(functionE);
                    yield return null;
                }
            }
            // Outside pretend mode the stored decision and action are cleared, so a later damage
            // event starts fresh. The Target field is cleared as well.
            if (!this.GameController.PretendMode)
            {
                this.SelectFunctionDecision = null;
                this.DealDamageAction = null;
                this.Target = null;
            }
        }

        private IEnumerator ReduceFunction()
        {
            // Passing _modifyDamageTrigger ties the 1-point reduction to this card's amount
            // trigger.
            IEnumerator reduceE = this.ReduceDamage(this.DealDamageAction, 1, this._modifyDamageTrigger);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(reduceE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(reduceE);
                yield return null;
            }
            yield break;
        }
    }
}
