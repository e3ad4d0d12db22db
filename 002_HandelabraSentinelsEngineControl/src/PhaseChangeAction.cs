/*
 * Switches the active turn phase from FromPhase, which may be null, to ToPhase. The run resets the
 * action counts of play, power, incapacitated-ability and draw phases, may add one to a draw
 * phase's count modifiers, makes ToPhase active, logs the change and then resets FromPhase's
 * action properties. After triggers, if ToPhase is still active and is an ephemeral non-hero
 * phase, it may play top cards while a debug flag allows, then advances to the next phase.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class PhaseChangeAction : GameAction
    {
        public PhaseChangeAction(GameController gameController, TurnPhase fromPhase, TurnPhase toPhase, bool isEphemeral, bool forceIncrementTurn = false)
            : base(gameController)
        {
            this.FromPhase = fromPhase;
            this.ToPhase = toPhase;
            this.IsEphemeral = isEphemeral;
            // Defaults to true; when it is cleared, DoActionOnSuccess leaves the counts of action
            // phases as they were.
            this.ResetPhaseActionCount = true;
            this.ForceIncrementTurnIndex = forceIncrementTurn;
        }

        public PhaseChangeAction(CardSource cardSource, TurnPhase fromPhase, TurnPhase toPhase, bool isEphemeral, bool forceIncrementTurn = false)
            : this(cardSource.GameController, fromPhase, toPhase, isEphemeral, forceIncrementTurn)
        {
            this.CardSource = cardSource;
        }
        public TurnPhase FromPhase { get; set; }
        public TurnPhase ToPhase { get; set; }
        public bool IsEphemeral { get; set; }
        public bool ResetPhaseActionCount { get; set; }
        public bool ForceIncrementTurnIndex { get; set; }

        public override void InitiateAction()
        {
            // With a FromPhase the message names both deck definitions; without one it shows only
            // the target turn taker's name.
            if (this.FromPhase != null)
            {
                Log.Debug(LogName.Game, string.Format(this.PretendString + "Going from {0}'s {1} phase to {2}'s {3} phase.", this.FromPhase.TurnTaker.DeckDefinition.Name, this.FromPhase.Phase, this.ToPhase.TurnTaker.DeckDefinition.Name, this.ToPhase.Phase));
            }
            else
            {
                Log.Debug(LogName.Game, string.Format(this.PretendString + "Going to {0}'s {1} phase.", this.ToPhase.TurnTaker.Name, this.ToPhase.Phase));
            }
        }

        public override string ToString()
        {
            return string.Format("[PhaseChangeAction: FromPhase={0}, ToPhase={1}]", this.FromPhase, this.ToPhase);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            if (this.ToPhase.IsPlayCard || this.ToPhase.IsUsePower || this.ToPhase.IsUseIncapacitatedAbility || this.ToPhase.IsDrawCard)
            {
                // The root is set to 1 and the used count to 0, while existing modifiers are kept
                // and only a null is replaced by 0; a phase whose modifiers are 1 therefore starts
                // with root 1, modifiers 1 and used 0.
                if (this.ResetPhaseActionCount)
                {
                    this.ToPhase.PhaseActionCountRoot = 1;
                    if (!this.ToPhase.PhaseActionCountModifiers.HasValue)
                    {
                        this.ToPhase.PhaseActionCountModifiers = 0;
                    }
                    this.ToPhase.PhaseActionCountUsed = 0;
                }
            }

            // A non-ephemeral draw phase gets one extra draw when the controller says so:
            // modifiers of 0 become 1, and null modifiers stay null.
            if (this.ToPhase.IsDrawCard && !this.ToPhase.IsEphemeral && this.GameController.ShouldDrawTwoCardsInsteadOfOne(this.ToPhase))
            {
                Log.Debug(this.ToPhase.TurnTaker.Name + " did not play a card or use a power this turn. Increasing draw count by 1.");
                TurnPhase tp = this.ToPhase;
                int? phaseActionCountModifiers = tp.PhaseActionCountModifiers;
                tp.PhaseActionCountModifiers = ((phaseActionCountModifiers.HasValue) ? new int?(phaseActionCountModifiers.GetValueOrDefault() + 1) : null);
            }

            this.GameController.Game.SetActiveTurnPhase(this.ToPhase, this.ForceIncrementTurnIndex);

            // Output
            if (!Log.IsLogNameEnabled(LogName.Silent))
            {
                if (this.FromPhase != null)
                {
                    string playerPrefix = this.FromPhase.TurnTaker == this.ToPhase.TurnTaker ? "" : this.ToPhase.TurnTaker.Name + "'s ";
                    // The count suffix appears only when the action count exceeds 1, for example
                    // "(Count: 2)"; the turn taker's name is added only when the phase passes to a
                    // different turn taker.
                    string countPrefix = this.ToPhase.GetPhaseActionCount() != null && this.ToPhase.GetPhaseActionCount().Value > 1 ? "(Count: " + this.ToPhase.GetPhaseActionCount().Value + ")" : "";
                    Log.Debug(LogName.Engine, string.Format("Went from {0}'s {1} phase to " + playerPrefix + "{2} phase. {3}", FromPhase.TurnTaker.DeckDefinition.Name, this.FromPhase.Phase, this.ToPhase.Phase, countPrefix));
                }
                else
                {
                    Log.Debug(LogName.Engine, string.Format("Went to {0}'s {1} phase.", this.ToPhase.TurnTaker.Name, this.ToPhase.Phase));
                }

            }

            if (FromPhase != null)
            {
                // FromPhase is reset only after ToPhase is active and the change has been logged.
                FromPhase.ResetPhaseActionProperties();
            }
            yield return null;
        }

        public override IEnumerator RunAfterActionAndAfterTriggers()
        {
            // Nothing here runs unless ToPhase is still the controller's active phase when this
            // hook is reached.
            if (ToPhase == GameController.ActiveTurnPhase)
            {
                if (this.ToPhase.IsEphemeral && !this.ToPhase.IsHero && base.IsSuccessful)
                {
                    if (this.ToPhase.IsPlayCard)
                    {
                        // Plays the turn taker's top card again and again until the game ends, the
                        // phase allows no more actions, or the debug flag is off; all three are
                        // checked on each pass.
                        while (!this.GameController.IsGameOver && this.GameController.CanPerformPhaseAction(this.ToPhase) && GameController.DebugPlayCardsDuringEphemeralTurn)
                        {
                            IEnumerator coroutine = this.GameController.PlayTopCard(null, this.GameController.FindTurnTakerController(this.ToPhase.TurnTaker));
                            if (base.UseUnityCoroutines)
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
                    // Advances only if ToPhase is still active after the plays and either both
                    // phases share an ephemeral source or ToPhase is a start phase.
                    bool isNewEphemeralOriginArea = FromPhase.EphemeralSource != ToPhase.EphemeralSource;
                    bool isStart = ToPhase.IsStart;
                    if (ToPhase == GameController.ActiveTurnPhase && (!isNewEphemeralOriginArea || isStart))
                    {
                        IEnumerator coroutine = this.GameController.EnterNextTurnPhase();
                        if (base.UseUnityCoroutines)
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
            }
            yield return base.RunAfterActionAndAfterTriggers();
        }
    }
}
