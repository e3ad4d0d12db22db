/*
 * Wraps an IDecision as a game action. Running it registers the decision with the card source when
 * there is one, asks the controller to raise the decision event, and then writes the answer to the
 * game journal. A pretend run does exactly the same work, so decisions are still asked and
 * journaled while pretending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class MakeDecisionAction : GameAction
    {
        public MakeDecisionAction(GameController gameController, IDecision decision, Boolean canBeCancelled = true)
            : base(gameController)
        {
            this.CanBeCancelled = canBeCancelled;
            this.Decision = decision;
        }

        /// <summary>
        /// Chains through the GameController constructor and sets CardSource afterwards, so, unlike
        /// GameAction(CardSource), it does not set CardSource.GameAction to this action.
        /// </summary>
        public MakeDecisionAction(CardSource cardSource, IDecision decision, Boolean canBeCancelled = true)
            : this(cardSource.GameController, decision, canBeCancelled)
        {
            this.CardSource = cardSource;
        }
        public IDecision Decision { get; set; }
        public override bool WillDrawCards { get{ return this.Decision.SelectionType == SelectionType.DrawCard; } }

        public override string ToString()
        {
            // A decision without a hero controller is shown as made by "GameController".
            string heroTurnTakerController = this.Decision.HeroTurnTakerController != null ? this.Decision.HeroTurnTakerController.Name : "GameController";

            return string.Format("[MakeDecision: Hero={0}, Decision={1}]", heroTurnTakerController, this.Decision);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            Card sourceCard = null;
            if (this.CardSource != null)
            {
                this.CardSource.AddDecisionSource(this.Decision);
                sourceCard = this.CardSource.Card;
            }

            IEnumerator coroutine = GameController.MakeDecisionEvent(Decision);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The index, skipped and auto-decided flags and selections are read only after
            // MakeDecisionEvent completes; sourceCard stays null when there is no CardSource.
            GameController.Game.Journal.RecordDecisionAnswer(Decision.DecisionIdentifier, Decision.DecisionMaker, Decision.Index, Decision.Skipped, Decision.AutoDecided, Decision.SelectedTurnTaker, Decision.SelectedCard, sourceCard);
            yield break;
        }

        protected override IEnumerator DoPretendAction()
        {
            IEnumerator doActionE = this.DoActionOnSuccess();
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(doActionE);
            }
            else
            {
                this.GameController.ExhaustCoroutine(doActionE);
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Defers to the decision; with no decision the answer is null, as in the base.
        /// </summary>
        public override bool? DoesFirstCardAffectSecondCard(Func<Card, bool> first, Func<Card, bool> second)
        {
            if (Decision != null)
            {
                return Decision.DoesFirstCardAffectSecondCard(first, second);
            }
            return null;
        }
    }
}
