/*
 * Cancels another game action by marking it unsuccessful. The exception is a target that puts a
 * card into play without allowing that to be cancelled; then only a debug note is logged. When the
 * target is a MakeDecisionAction, its decision is flagged as cancelled and told whether related
 * decisions go with it. GetCancellationMessage turns the target's type into a player-facing
 * sentence, which is logged and, when ShowOutput is true, sent through
 * GameController.SendMessageAction. DoPretendAction makes the same state changes without the
 * put-into-play check or any message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CancelAction : GameAction
    {
        public GameAction ActionToCancel { get; set; }
        /// <summary>
        /// Copied onto the target decision's CancelRelatedDecisions by AdjustIfMakeDecisionAction;
        /// it has no effect for other action types.
        /// </summary>
        public bool CancelRelatedDecisions { get; set; }

        public CancelAction(GameController gameController, GameAction actionToCancel, bool showOutput = true, bool cancelRelatedDecisions = true)
            : base(gameController)
        {
            ActionToCancel = actionToCancel;
            ShowOutput = showOutput;
            CancelRelatedDecisions = cancelRelatedDecisions;
        }

        /// <summary>
        /// Chains to the controller constructor using the card source's GameController, then keeps
        /// the card source itself, which is later passed on to SendMessageAction.
        /// </summary>
        public CancelAction(CardSource cardSource, GameAction actionToCancel, bool showOutput = true, bool cancelRelatedDecisions = true)
            : this(cardSource.GameController, actionToCancel, showOutput, cancelRelatedDecisions)
        {
            CardSource = cardSource;
        }

        /// <summary>
        /// A cancel aimed at an action that has already failed changes nothing, so it reports
        /// itself redundant before deferring to the base rules.
        /// </summary>
        public override bool IsRedundant
        {
            get
            {
                if (!ActionToCancel.IsSuccessful)
                {
                    return true;
                }

                return base.IsRedundant;
            }
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Put-into-play exemption: the target is left untouched, so its IsSuccessful flag
            // keeps whatever value it had and no message is produced.
            if (IsPutIntoPlay())
            {
                Log.Debug("NOTE: " + ActionToCancel.SourceString + " is not cancelled by " + SourceString + " because the card says 'put into play' rather than 'play card'.");
            }
            else
            {
                // Clearing IsSuccessful is the whole effect on the target; everything after this
                // only flags decisions and reports the cancel.
                ActionToCancel.IsSuccessful = false;
                if (ActionToCancel is MakeDecisionAction)
                {
                    (ActionToCancel as MakeDecisionAction).Decision.WasCancelled = true;
                }
                string message = "Action of " + ActionToCancel.SourceString + " was cancelled by " + SourceString + ".";
                AdjustIfMakeDecisionAction();
                // A null result means the target's type has no player-facing wording, so the
                // generic "Action of ... was cancelled by ..." text stays as the log line.
                if (GetCancellationMessage() != null)
                {
                    message = GetCancellationMessage();
                }

                Log.Debug(LogName.Custom5, message);

                // ShowOutput is nullable: null and false both skip sending, and even when it is
                // true nothing is sent unless the target's type produced a cancellation message.
                if (ShowOutput != null)
                {
                    if (ShowOutput == true)
                    {
                        string cancMessage = GetCancellationMessage();
                        if (cancMessage != null)
                        {
                            IEnumerator coroutine = GameController.SendMessageAction(cancMessage, Priority.High, CardSource, null, false);
                            // Either hands the message coroutine to StartCoroutine, or, when
                            // UseUnityCoroutines is off, runs it to completion on the spot and
                            // yields once.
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
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Does nothing unless the target is a MakeDecisionAction; this step is shared by the real
        /// and pretend paths.
        /// </summary>
        private void AdjustIfMakeDecisionAction()
        {
            if (ActionToCancel is MakeDecisionAction)
            {
                IDecision decision = (ActionToCancel as MakeDecisionAction).Decision;
                decision.WasCancelled = true;
                decision.CancelRelatedDecisions = CancelRelatedDecisions;
            }
        }

        /// <summary>
        /// Pretend path: applies the same IsSuccessful and decision changes as the real path but
        /// skips the put-into-play exemption and sends no message.
        /// </summary>
        protected override IEnumerator DoPretendAction()
        {
            ActionToCancel.IsSuccessful = false;
            AdjustIfMakeDecisionAction();
            Log.Debug(LogName.Custom4, "PRETEND: Action of " + ActionToCancel.SourceString + " was cancelled by " + SourceString + ".");
            yield return null;
        }

        /// <summary>
        /// Picks a target name and a verb phrase from the target action's type. When no phrase is
        /// chosen, including for unlisted action types, the method returns null. For example, a
        /// cancel whose SourceString is "Card A" against a DrawCardAction for a hero named "B"
        /// yields "Card A prevented B from drawing cards."
        /// </summary>
        private string GetCancellationMessage()
        {
            string cancelType = null;
            string target = null;
            if (ActionToCancel is DrawCardAction)
            {
                target = (ActionToCancel as DrawCardAction).HeroTurnTaker.Name;
                cancelType = "drawing cards";
            }
            else if (ActionToCancel is UsePowerAction)
            {
                target = (ActionToCancel as UsePowerAction).Power.TurnTakerController.Name;
                cancelType = "using powers";
            }
            else if (ActionToCancel is PlayCardAction)
            {
                PlayCardAction pca = ActionToCancel as PlayCardAction;
                // Play actions without a turn-taker controller are attributed to the literal name
                // "GameController".
                target = (pca.TurnTakerController != null ? pca.TurnTakerController.Name : "GameController");
                // Putting a card into play is only described when AllowPutIntoPlayCancel is set.
                // Otherwise cancelType stays null and no message is built, matching the exemption
                // in IsPutIntoPlay.
                if (pca.IsPutIntoPlay)
                {
                    if (pca.AllowPutIntoPlayCancel)
                    {
                        cancelType = "putting " + pca.CardToPlay.Title + " into play";
                    }
                }
                else
                {
                    cancelType = "playing cards";
                }
            }
            else if (ActionToCancel is DestroyCardAction)
            {
                Card card = (ActionToCancel as DestroyCardAction).CardToDestroy.Card;
                target = card.Title;
                // Cancelling destruction of a hero character card is worded as preventing it from
                // flipping, while villain character cards get no message at all.
                if (card.IsHeroCharacterCard)
                {
                    cancelType = "flipping";
                }
                else if (card.IsVillainCharacterCard)
                {
                    cancelType = null;
                }
                else
                {
                    cancelType = "being destroyed";
                }
            }
            else if (ActionToCancel is MakeDecisionAction)
            {
                MakeDecisionAction mda = ActionToCancel as MakeDecisionAction;
                // Optional decisions read "allowing" and mandatory ones "causing". Selection types
                // other than the three below leave cancelType null, though target is still set.
                string allowOrCause = mda.Decision.IsOptional ? "allowing" : "causing";
                if (mda.Decision.SelectionType == SelectionType.DrawCard)
                {
                    cancelType = allowOrCause + " cards to be drawn";
                }
                else if (mda.Decision.SelectionType == SelectionType.PlayCard)
                {
                    cancelType = allowOrCause + " cards to be played";
                }
                else if (mda.Decision.SelectionType == SelectionType.UsePower)
                {
                    cancelType = allowOrCause + " powers to be used";
                }
                target = mda.Decision.CardSource.Card.Title;
            }
            else if (ActionToCancel is GainHPAction)
            {
                target = (ActionToCancel as GainHPAction).HpGainer.Title;
                cancelType = "regaining HP";
            }

            if (cancelType != null)
            {
                string parent = SourceString;
                // When the source text contains "GameController", the source is dropped from the
                // sentence, giving for example "Prevented B from regaining HP."
                if (parent.Contains("GameController"))
                {
                    return "Prevented " + target + " from " + cancelType + ".";
                }
                return parent + " prevented " + target + " from " + cancelType + ".";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True for a PlayCardAction that puts a card into play without AllowPutIntoPlayCancel, or
        /// for a decision whose selection type is PutIntoPlay; every other action returns false.
        /// </summary>
        private bool IsPutIntoPlay()
        {
            if (ActionToCancel is PlayCardAction)
            {
                PlayCardAction pca = (PlayCardAction)ActionToCancel;
                return pca.IsPutIntoPlay && !pca.AllowPutIntoPlayCancel;
            }
            else if (ActionToCancel is MakeDecisionAction)
            {
                return (ActionToCancel as MakeDecisionAction).Decision.SelectionType == SelectionType.PutIntoPlay;
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("[CancelAction: ActionToCancel={0}]", ActionToCancel);
        }
    }
}
