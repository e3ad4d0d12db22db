/*
 * Abstract base for ammo cards that sit next to a gun card and boost one use of that gun's power.
 * When played, the card must choose a card whose IsGun is true and moves next to it. Two triggers
 * watch power uses on that gun: before the power resolves, the subclass's BeforeDamageResponse
 * runs; after it resolves, temporary triggers are removed and the ammo card is destroyed. A third
 * trigger handles the gun leaving play while this card is next to it.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.Expatriette
{
    public abstract class AmmoCardController : CardController
    {
        protected ITrigger _usePowerTrigger;
        protected List<ITrigger> _triggers;

        public AmmoCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            _triggers = new List<ITrigger>();
        }

        /// <summary>
        /// The chosen gun is written into storedResults, and the engine reads the play destination
        /// from there.
        /// </summary>
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            var coroutine = this.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsGun, "available gun"), storedResults, isPutIntoPlay, decisionSources);

            // Under Unity the coroutine is yielded so the game can animate it; otherwise
            // ExhaustCoroutine runs it to completion before the method goes on.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }

            yield break;
        }

        public override void AddTriggers()
        {
            // Both triggers use the same filter, so only powers on the card this ammo sits next to
            // count. The before-trigger is kept in _usePowerTrigger; the after-trigger is not
            // stored.
            this._usePowerTrigger = this.AddTrigger<UsePowerAction>((UsePowerAction p) => this.IsThisCardNextToCard(p.Power.CardController.Card), (UsePowerAction p) => this.BeforeDamageResponse(p), TriggerType.AddTrigger, TriggerTiming.Before);
            this.AddTrigger<UsePowerAction>((UsePowerAction p) => this.IsThisCardNextToCard(p.Power.CardController.Card), (UsePowerAction p) => this.AfterPowerResponse(p), TriggerType.RemoveTrigger, TriggerTiming.After);

            AddIfTheCardThatThisCardIsNextToLeavesPlayMoveItToTheirPlayAreaTrigger(true);
        }

        /// <summary>
        /// Subclasses supply the effect applied before the gun's power resolves; it is registered
        /// with TriggerType.AddTrigger.
        /// </summary>
        protected abstract IEnumerator BeforeDamageResponse(UsePowerAction power);

        /// <summary>
        /// Runs after the power has resolved. It removes temporary triggers and then destroys this
        /// card, so one ammo card is spent per power use.
        /// </summary>
        protected virtual IEnumerator AfterPowerResponse(UsePowerAction action)
        {
            this.RemoveTemporaryTriggers();
            var coroutine = base.DestroyCard(this.Card);
            if (UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
        }
    }
}
