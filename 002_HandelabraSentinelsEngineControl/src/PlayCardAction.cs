using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller
{
    /// <summary>
    /// Plays or puts a card into play: finds where it goes, moves it, then runs its play effects
    /// after the triggers.
    /// </summary>
    public class PlayCardAction : GameAction
    {
        public PlayCardAction(GameController gameController, TurnTakerController turnTaker, Card cardToPlay, bool isPutIntoPlay, TurnTaker responsibleTurnTaker, Location overridePlayLocation, bool? reassignPlayIndex, GameAction actionSource, bool fromBottom, bool canBeCancelled = true)
            : base(gameController)
        {
            TurnTakerController = turnTaker;
            CardToPlay = cardToPlay;
            IsPutIntoPlay = isPutIntoPlay;
            // Origin is taken when the action is built; DoActionOnSuccess reads the location again
            // later, so the two can differ.
            Origin = cardToPlay.Location;
            ResponsibleTurnTaker = responsibleTurnTaker;
            // Always starts false; the constructor never sets it from a parameter.
            AllowPutIntoPlayCancel = false;
            OverridePlayLocation = overridePlayLocation;
            ReassignPlayIndex = reassignPlayIndex;
            WasCardPlayed = false;
            ActionSource = actionSource;
            FromBottom = fromBottom;
            CanBeCancelled = canBeCancelled;
        }

        /// <summary>
        /// Builds the action from a card source. With associateCardSource set, that source stays
        /// attached to the played card while its play effects run.
        /// </summary>
        public PlayCardAction(CardSource cardSource, TurnTakerController turnTaker, Card cardToPlay, bool isPutIntoPlay, TurnTaker responsibleTurnTaker, Location overridePlayLocation, bool? reassignPlayIndex, bool associateCardSource, GameAction actionSource, bool fromBottom, bool canBeCancelled = true)
            : this(cardSource.GameController, turnTaker, cardToPlay, isPutIntoPlay, responsibleTurnTaker, overridePlayLocation, reassignPlayIndex, actionSource, fromBottom, canBeCancelled)
        {
            AssociateCardSource = associateCardSource;
            CardSource = cardSource;
        }
        /// <summary>
        /// Card being played
        /// </summary>
        public Card CardToPlay { get; private set; }

        /// <summary>
        /// Put is put into play without showing it in the play area.
        /// </summary>
        public bool IsPutIntoPlay { get; set; }

        /// <summary>
        /// If we run into a put into play that doesn't work then the action is aborted and theesponse
        /// </summary>
        public bool AllowPutIntoPlayCancel { get; set; }

        /// <summary>
        /// Specifies where the card should be played from
        /// </summary>
        public Location OverridePlayLocation { get; private set; }

        /// <summary>
        /// True if this card will enter play.
        /// </summary>
        public bool EntersPlay {
            get
            {
                // Returns false with no card or no controller, so RunAfterActionAndAfterTriggers
                // still runs for such a card.
                if (CardToPlay != null)
                {
                    CardController cc = GameController.FindCardController(CardToPlay);
                    if (cc != null)
                    {
                        return cc.CanEnterPlay;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// TurnTakerController treating this card as theirs.
        /// </summary>
        public TurnTakerController TurnTakerController { get; private set; }

        /// <summary>
        /// The original location of the card played.
        /// </summary>
        public Location Origin { get; private set; }

        /// <summary>
        /// The turn taker to be attributed for responsibility for playing this card.
        /// </summary>
        public TurnTaker ResponsibleTurnTaker { get; private set; }

        /// <summary>
        /// Whether you should assign a new play index when moving the card. 
        /// Null means it's automatically assigned when the card is moved from e.g. hand, but not when resuming from under a card.
        /// </summary>
        public bool? ReassignPlayIndex { get; private set; }

        /// <summary>
        /// Whether or not the card was played. This is meant to indicate when the card has spent a use,
        /// and it indicates when a card was played as opposed to moved across the table.
        /// </summary>
        public bool WasCardPlayed { get; private set; }

        /// <summary>
        /// Has the card been flipped face down before entering play?
        /// </summary>
        public bool FlipFaceDown { get; private set; }

        /// <summary>
        /// Accosicate the cardsource with the card being played
        /// </summary>
        public bool AssociateCardSource { get; private set; }

        /// <summary>
        /// Some abilities control how cards are played (e.g. cards from bottoms of decks)
        /// This will hold the root action if available
        /// </summary>
        public GameAction ActionSource { get; set; }

        /// <summary>
        /// Does the card moved from the bottom of a deck or will it move from the top of a pile?
        /// </summary>
        public bool FromBottom { get; private set; }

        public override string ToString()
        {
            return String.Format("[PlayCard: Source={0}, CardToPlay={1}]", SourceString, CardToPlay.Title);
        }

        protected override IEnumerator DoActionOnSuccess()
        {
            // Skipped only when the owner is out and the card is also inhibited.
            if (CardToPlay.Owner.IsIncapacitatedOrOutOfGame == true && GameController.IsInhibited(GameController.FindCardController(CardToPlay), this) == true)
            {
                Log.Debug(CardToPlay.Owner.Name + " is incapacitated and cannot play cards.");
                yield break;
            }

            // Read now, not from Origin, because the card may have moved since the action was
            // built.
            Location origin = CardToPlay.Location;

            string action = IsPutIntoPlay ? "{0} puts {1} into play." : "{0} plays {1}.";
            Log.Debug(LogName.Game, string.Format(action, SourceString, CardToPlay.Title));


            CardController cc = GameController.FindCardController(CardToPlay);

            //Before attempting to play a card, allow it to be played
            GameController.RemoveInhibitor(cc);


            // Destination results from DeterminePlayLocation; only the first one is used.
            List<MoveCardDestination> storedResults = new List<MoveCardDestination>();
            List<IDecision> decisionSources = new List<IDecision>();

            if (OverridePlayLocation == null)
            {
                //Determine play location
                IEnumerator routine = cc.DeterminePlayLocation(storedResults, IsPutIntoPlay, decisionSources);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(routine);
                }
                else
                {
                    GameController.ExhaustCoroutine(routine);
                    yield return null;
                }
            }
            else
            {
                storedResults.Add(new MoveCardDestination(OverridePlayLocation));
            }

            if (storedResults.Count() > 0)
            {
                MoveCardDestination destination = storedResults.First();

                // A destination other than the play area is saved as the override, so later checks
                // see where the card really went.
                if (OverridePlayLocation == null && destination.Location != cc.TurnTaker.PlayArea)
                {
                    OverridePlayLocation = destination.Location;
                }

                FlipFaceDown = destination.FlipFaceDown;

                Card cardSource = CardSource != null ? CardSource.Card : null;
                int? cardSourcePlayIndex = cardSource?.PlayIndex;

                // A move into the play area is done directly on the turn taker, so no move-card
                // action is raised.
                if (destination.Location == cc.TurnTaker.PlayArea)
                {
                    // Index rule: an explicit value wins; when null, only cards not coming from under
                    // a card get a new index.
                    bool reassignIndex = false;
                    if (ReassignPlayIndex != null)
                    {
                        reassignIndex = ReassignPlayIndex.Value;
                    }
                    else if (!origin.IsUnderCard)
                    {
                        reassignIndex = true;
                    }

                    //Play the card
                    cc.TurnTakerController.TurnTaker.MoveCard(CardToPlay, destination.Location, false, 0, true, reassignIndex);


                    //Face Down if necessary
                    if (FlipFaceDown)
                    {
                        IEnumerator flipRoutine = GameController.FlipCard(cc);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(flipRoutine);
                        }
                        else
                        {
                            // This branch does not yield null after exhausting the routine, unlike
                            // the other branches.
                            GameController.ExhaustCoroutine(flipRoutine);
                        }
                    }
                }
                else
                {
                    // Any other destination goes through a full move-card action, so move triggers
                    // can respond; that action journals the move. This play is its action source.
                    IEnumerator moveRoutine = GameController.MoveCard(TurnTakerController, CardToPlay, destination.Location, destination.ToBottom, false, true, null, false, decisionSources, null, null, false, FlipFaceDown, this, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveRoutine);
                    }

                    if (destination.ShowMessage)
                    {
                        string moveMessage = CardToPlay.Title + " moves to " + destination.Location.GetFriendlyName() + ".";
                        // Locations next to or under a card already start with a preposition, so
                        // "to" is dropped from the message.
                        if (destination.Location.IsNextToCard || destination.Location.IsUnderCard)
                        {
                            moveMessage = CardToPlay.Title + " moves " + destination.Location.GetFriendlyName() + ".";
                        }
                        moveRoutine = GameController.SendMessageAction(moveMessage, Priority.High, CardSource);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveRoutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveRoutine);
                        }
                    }
                }

                if (cc != null)
                {
                    //If its in play (not under a card), complete full play
                    if (destination.Location.IsInPlayAndNotUnderCard)
                    {
                        WasCardPlayed = true;

                        //Mark the card as played
                        IEnumerator baseE = cc.BasePlay();
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(baseE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(baseE);
                            yield return null;
                        }


                        // Triggers are added early only for cards that allow it, and never while
                        // the card is face down.
                        if (cc.AllowAddingTriggersBeforeEnteringPlay && !FlipFaceDown)
                        {
                            cc.AddCardTriggers();
                        }

                        GameController.Game.Journal.RecordPlayCard(CardToPlay, ResponsibleTurnTaker, false, IsPutIntoPlay, cardSource);
                        if (destination.Location == cc.TurnTaker.PlayArea)
                        {
                            GameController.Game.Journal.RecordMoveCard(cardSource, CardToPlay, origin, destination.Location, false, ResponsibleTurnTaker, false, cardSourcePlayIndex);
                        }
                    }
                    //Otherwise
                    else if (destination.Location.IsTrash || destination.Location.IsDeck || destination.Location.IsOffToTheSide)
                    {
                        IEnumerator routine = cc.RunIfUnableToEnterPlay();
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(routine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(routine);
                            yield return null;
                        }
                    }
                }
            }
        }

        public override IEnumerator RunAfterActionAndAfterTriggers()
        {
            // Cards that never enter play, such as one-shots, still run their play effects here.
            if ((CardToPlay != null && CardToPlay.IsInPlayAndHasGameText) || !EntersPlay)
            {
                CardController cc = GameController.FindCardController(CardToPlay);
                // Stays true when the card can't enter play, so its play effects still run.
                bool cardEnteredPlay = true;
                if (cc != null && cc.CanEnterPlay == true)
                {
                    List<CardEntersPlayAction> storedResults = new List<CardEntersPlayAction>();
                    IEnumerator entersPlayRoutine = GameController.CardEntersPlay(CardToPlay, this.IsPutIntoPlay, TurnTakerController, this.Origin, storedResults, CardSource);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(entersPlayRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(entersPlayRoutine);
                        yield return null;
                    }

                    CardEntersPlayAction action = storedResults.FirstOrDefault();
                    if (action != null)
                    {
                        cardEnteredPlay = action.IsSuccessful;
                    }
                }

                if (cc != null && cardEnteredPlay)
                {
                    if ((AssociateCardSource) && CardSource != null)
                    {
                        cc.AddAssociatedCardSource(CardSource);
                    }

                    // The action source is attached only while Play runs, and removed right after.
                    cc.AddActionSource(this);
                    //Determine the lifecycle of this card based off of keywords
                    IEnumerator lifeCycle = cc.Play();
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(lifeCycle);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(lifeCycle);
                        yield return null;
                    }

                    cc.RemoveActionSource(this);

                    if ((AssociateCardSource) && CardSource != null)
                    {
                        cc.RemoveAssociatedCardSource(CardSource);
                    }

                    // Keepers and cards that can't be destroyed stay where they are after playing.
                    if (!CardToPlay.IsKeeper && cc.CanBeDestroyed)
                    {
                        bool movedCard = true;
                        CardController ccc = GameController.FindCardController(CardToPlay);

                        // A one-shot may ask to stay where it is instead of going to the trash.
                        if (CardToPlay.IsOneShot && ccc.DoNotMoveOneShotToTrash)
                        {
                            movedCard = false;
                        }

                        if (movedCard)
                        {
                            Location destination = cc.TurnTaker.Trash;
                            // If the owner is out, the card leaves the game instead of going to
                            // the trash.
                            if (cc.TurnTaker.IsIncapacitatedOrOutOfGame)
                            {
                                destination = cc.TurnTaker.OutOfGame;
                            }
                            IEnumerator moveE = GameController.MoveCard(cc.TurnTakerController, CardToPlay, destination, false, false, true, null, false, null, null, null, false, false, null, false, true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(moveE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(moveE);
                                yield return null;
                            }
                        }
                    }

                    //Complete the card play.
                    lifeCycle = GameController.CompletedCardPlay(this);

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(lifeCycle);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(lifeCycle);
                        yield return null;
                    }
                }
            }
        }
    }
}
