/*
 * Limits each hero to one card play and one power use per turn, and reports when that limit ends a
 * phase early. CannotPlayCards and CannotUsePowers block further actions once the per-turn counts
 * are above 0. Two phase-change triggers with Before timing check the same counts when a hero
 * leaves a play or power phase, and ShowMessageResponse then sends a high-priority message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class ImpulsionBeamCardController : CardController
    {
        public ImpulsionBeamCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Both helper strings have conditions that always return true, so they show whenever
            // the helper text is shown.
            SpecialStringMaker.ShowSpecialString(() => "Each player cannot play more than 1 Hero card per turn.", 
                () => true,
                null);
            
            SpecialStringMaker.ShowSpecialString(() => "Each Hero cannot use more than 1 power per turn.", 
                () => true,
                null);
        }

        public override void AddTriggers()
        {
            // The first predicate blocks any hero turn taker controller that has already played a
            // card this turn. The second blocks any hero card whose owner's controller has played
            // one. For example, after a first play the count is 1, and 1 > 0 blocks a second play.
            this.CannotPlayCards((TurnTakerController ttc) => ttc.IsHero && this.GetNumberOfCardsPlayedThisTurn(ttc) > 0, (Card c) => c.IsHero && this.GetNumberOfCardsPlayedThisTurn(this.FindTurnTakerController(c.Owner)) > 0);
            
            // Power use is counted through the hero turn taker, so a single power used this turn
            // blocks any further power.
            this.CannotUsePowers((TurnTakerController ttc) => ttc.IsHero && GetNumberOfPowersUsedThisTurn(ttc.ToHero()) > 0);
            
            AddTrigger((PhaseChangeAction p) =>
            {
                // The null check guards the later reads of ActiveTurnPhase. The trigger fires only
                // when all of these hold: a hero is leaving a play-card phase, the active phase is
                // still that same turn taker's play-card phase, that phase reports a positive
                // action count, and the hero has already played a card this turn.
                return this.GameController.ActiveTurnPhase != null 
                    && this.GameController.ActiveTurnPhase.IsPlayCard
                    && p.FromPhase.IsPlayCard
                    && p.FromPhase.TurnTaker.IsHero
                    && this.GameController.ActiveTurnPhase.TurnTaker == p.FromPhase.TurnTaker
                    && p.FromPhase.GetPhaseActionCount() > 0
                    && GetNumberOfCardsPlayedThisTurn(FindTurnTakerController(p.FromPhase.TurnTaker)) > 0;
            
            }, ShowMessageResponse, TriggerType.ShowMessage, TriggerTiming.Before);
            
            AddTrigger((PhaseChangeAction p) =>
            {
                // This is the power-phase version of the check above. The count is read through
                // FindHeroTurnTakerController, which needs a hero turn taker, and the earlier
                // IsHero check ensures one.
                return this.GameController.ActiveTurnPhase != null 
                    && this.GameController.ActiveTurnPhase.IsUsePower
                    && p.FromPhase.IsUsePower
                    && p.FromPhase.TurnTaker.IsHero
                    && this.GameController.ActiveTurnPhase.TurnTaker == p.FromPhase.TurnTaker
                    && p.FromPhase.GetPhaseActionCount() > 0
                    && GetNumberOfPowersUsedThisTurn(this.FindHeroTurnTakerController(p.FromPhase.TurnTaker.ToHero())) > 0;
            
            }, ShowMessageResponse, TriggerType.ShowMessage, TriggerTiming.Before);
        }
        
        /// <summary>
        /// The wording is chosen from the kind of phase being left. If the phase is neither
        /// play-card nor use-power, both strings stay null and no message is sent.
        /// </summary>
        private IEnumerator ShowMessageResponse(PhaseChangeAction p)
        {
            string preventedAction = null;
            string phaseTitle = null;

            if(p.FromPhase.IsPlayCard)
            {
                preventedAction = "playing any more cards";
                phaseTitle = "Play Card";
            }
            else if(p.FromPhase.IsUsePower)
            {
                preventedAction = "using any more powers";
                phaseTitle = "Use Power";
            }
            
            if(preventedAction != null && phaseTitle != null)
            {
                // The message is sent with high priority and with this card shown as its source.
                IEnumerator coroutine = this.SendMessage(this.Card.Title + " prevents " + p.FromPhase.TurnTaker.Name + " from " + preventedAction + ". Skipping the rest of their " + phaseTitle + " phase...", priority: Priority.High, showCardSource: true);
                if(this.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                } else {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
