/*
 * Turns a card controller's card over to its other face. The real run calls the card's before-flip
 * hook, then any before-leaves-play actions when the flip goes face down, then the flip itself, a
 * journal entry, a log line and, if needed, target-leaves-play handling. After the action and
 * before triggers, a card that is now face up can be played or put into play, and then the card's
 * after-flip hook runs. HasBeenFlipped is set partway through and changes how ToFaceDown answers,
 * so the property describes the flip both before and after it happens.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class FlipCardAction : GameAction
    {

        #region Constructors

        public FlipCardAction(GameController gameController, CardController target, bool treatAsPlayedIfFaceUp, bool treatAsPutIntoPlayIfFaceUp, GameAction actionSource)
            : base(gameController)
        {
            this.CardToFlip = target;
            this.ActionSource = actionSource;
            this.TreatAsPlayedIfFaceUp = treatAsPlayedIfFaceUp;
            this.TreatAsPutIntoPlayIfFaceUp = treatAsPutIntoPlayIfFaceUp;
            this.HasBeenFlipped = false;
        }

        public FlipCardAction(CardSource cardSource, CardController target, bool treatAsPlayedIfFaceUp, bool treatAsPutIntoPlayIfFaceUp, GameAction actionSource) : this(cardSource.GameController, target, treatAsPlayedIfFaceUp, treatAsPutIntoPlayIfFaceUp, actionSource)
        {
            this.CardSource = cardSource;
        }
        #endregion

        #region Properties

        public CardController CardToFlip { get; private set; }
        public GameAction ActionSource { get; private set; }
        public bool TreatAsPlayedIfFaceUp { get; private set; }
        public bool TreatAsPutIntoPlayIfFaceUp { get; private set; }
        /// <summary>
        /// Before the flip, a non-character card that is not yet flipped is about to go face down.
        /// After the flip, the card's own IsFaceDownNonCharacter is read instead. Example: an
        /// unflipped non-character card reads true before the flip; once SetFlipped(true) has run,
        /// the answer comes from the card's state.
        /// </summary>
        public bool ToFaceDown
        {
            get
            {
                if (HasBeenFlipped)
                {
                    return CardToFlip.Card.IsFaceDownNonCharacter;
                }
                else
                {
                    return (!CardToFlip.Card.IsCharacter && !CardToFlip.Card.IsFlipped);
                }
            }
        }
        public bool HasBeenFlipped { get; private set; }

        #endregion

        #region Overrides
        public override void InitiateAction()
        {
            Log.Debug(LogName.Turn, CardToFlip.Card.Title + " is going to flip.");
        }
        public override string ToString()
        {
            return string.Format("[FlipCardAction: Source={0}, CardToFlip={1} TreatAsPlayed={2} TreatAsPutIntoPlay={3}]", SourceString, CardToFlip.Card.Title, TreatAsPlayedIfFaceUp, TreatAsPutIntoPlayIfFaceUp);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Captured before anything changes, so the last step can tell that the card was a
            // target before the flip but is no longer in play with game text.
            bool wasTarget = CardToFlip.Card.IsTarget;

            IEnumerator coroutine = CardToFlip.BeforeFlipCardImmediateResponse(this);
            // With Unity coroutines the hook is started on the controller and awaited. Otherwise
            // it is run to completion synchronously and one null is yielded. Every nested
            // coroutine below follows the same pattern.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // HasBeenFlipped is still false here, so ToFaceDown predicts the coming flip rather
            // than reporting one.
            if (ToFaceDown && CardToFlip.HasBeforeLeavesPlayActions)
            {
                coroutine = CardToFlip.PerformBeforeLeavesPlayActions();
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

            // The toggle is applied to CardWithoutReplacements. HasBeenFlipped must be set
            // straight after it, so that ToFaceDown reads the card's real state in the logging
            // branch below.
            Card cardWithoutReplacements = CardToFlip.CardWithoutReplacements;
            cardWithoutReplacements.SetFlipped(!cardWithoutReplacements.IsFlipped);
            HasBeenFlipped = true;

            // A card that is now face down and not a character has its HP reset to maximum.
            if (cardWithoutReplacements.IsFaceDownNonCharacter)
            {
                cardWithoutReplacements.RestoreHPToMaximum();
            }

            // The source card for the journal and for target-leaves-play is this action's own
            // CardSource first, then ActionSource's card source, and otherwise null. With null,
            // the flip is journaled with no action card.
            CardSource source = null;
            if (this.CardSource != null)
            {
                source = this.CardSource;
            }
            else if (this.ActionSource != null && this.ActionSource.CardSource != null)
            {
                source = this.ActionSource.CardSource;
            }

            Card actionCard = null;
            if (source != null)
            {
                actionCard = source.Card;
            }
            GameController.Game.Journal.RecordFlipCard(cardWithoutReplacements, actionCard);

            // A face-down flip in a deck is logged by position (top, bottom or somewhere in) and
            // deck name rather than by card title. Every other flip logs the title and the side
            // shown.
            if (cardWithoutReplacements.Location.IsDeck && ToFaceDown)
            {
                string pos = "A card in";
                if (cardWithoutReplacements == cardWithoutReplacements.Location.TopCard)
                {
                    pos = "The top card of";
                }
                else if (cardWithoutReplacements == cardWithoutReplacements.Location.BottomCard)
                {
                    pos = "The bottom card of";
                }
                Log.Debug(LogName.Game, string.Format("{0} {1} was flipped face-down.", pos, cardWithoutReplacements.Location.GetFriendlyName()));
            }
            else
            {
                string side = cardWithoutReplacements.IsFlipped ? "back" : "front";
                Log.Debug(LogName.Game, string.Format("{0} was flipped to its {1} side.", cardWithoutReplacements.Title, side));
            }

            // Runs only when the card was a target before the flip and is not now in play with
            // game text. The source chosen above is passed on.
            if (wasTarget && !CardToFlip.Card.IsInPlayAndHasGameText)
            {
                coroutine = this.GameController.TargetLeavesPlay(CardToFlip.Card, source);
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

        /// <summary>
        /// Runs once the flip is done and before triggers. If the card ended face up and either
        /// treat flag is set, it goes through GameController.PlayCard for its owner's turn taker
        /// controller, and TreatAsPutIntoPlayIfFaceUp is passed in as an argument. The after-flip
        /// hook runs in every case, after any such play.
        /// </summary>
        public override IEnumerator RunAfterActionAndBeforeTriggers()
        {
            Card cardWithoutReplacements = CardToFlip.CardWithoutReplacements;

            if (cardWithoutReplacements.IsFlipped == false)
            {
                if (TreatAsPlayedIfFaceUp || TreatAsPutIntoPlayIfFaceUp)
                {

                    IEnumerator coroutine = this.GameController.PlayCard(this.GameController.FindTurnTakerController(cardWithoutReplacements.Owner), cardWithoutReplacements, TreatAsPutIntoPlayIfFaceUp, null, false, null, null, true, true, null, this, false, false, true, null);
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

            IEnumerator afterFlipCoroutine = CardToFlip.AfterFlipCardImmediateResponse();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(afterFlipCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(afterFlipCoroutine);
                yield return null;
            }
        }

        /// <summary>
        /// The pretend run only logs. Card state, the journal and the hooks are left untouched.
        /// </summary>
        protected override IEnumerator DoPretendAction()
        {
            Log.Debug(LogName.Pretend, string.Format("PRETEND: {0} causes {1} to flip.", SourceString, CardToFlip.Card.Title));
            yield return null;
        }
        #endregion
    }
}
