/*
 * Controls the Ambuscade villain turn taker, covering setup and the detonation of face-up Trap
 * cards on top of the villain deck. After a villain card moves, before a villain play, and after a
 * villain-owned location is shuffled, CheckForTrapResponse examines the top card. If that card is
 * a face-up trap, it announces the trap, deals the trap's damage and discards it. In challenge
 * mode, traps stay face up inside the deck. _challengeModeAction then records the first
 * deck-touching action, and _trapPlayOrder collects every trap detonated during it. Once that
 * action completes, ReturnOffToTheSideTrapsResponse moves those traps to the trash in order.
 */
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class AmbuscadeTurnTakerController : TurnTakerController
    {
        /// <summary>
        /// Holds the cards whose detonation is in progress. A card is added before its damage and
        /// removed afterwards, so a nested check fired by that damage skips it.
        /// </summary>
        public List<Card> detonatingTraps;

        /// <summary>
        /// Stores the first deck-affecting action seen in challenge mode. While it is null, the
        /// tracking triggers accept a new action. It is reset to null once the collected traps are
        /// returned.
        /// </summary>
        private GameAction _challengeModeAction;

        /// <summary>
        /// Created only in challenge mode and null otherwise, so every use of it sits behind an
        /// IsChallenge check.
        /// </summary>
        public List<Card> _trapPlayOrder;

        public AmbuscadeTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
            detonatingTraps = new List<Card>();
            if (this.GameController.Game.IsChallenge)
            {
                this._trapPlayOrder = new List<Card>();
            }
        }

        /// <summary>
        /// Shuffling happens inside PutCardsIntoPlay_ShuffleDeck, after H - 1 Devices are placed.
        /// For example, an H of 3 puts 2 Devices into play.
        /// </summary>
        public override IEnumerator StartGame()
        {
            //Put {H} - 1 Devices into play, then shuffle the villain deck.
            var routine = this.PutCardsIntoPlay_ShuffleDeck(new LinqCardCriteria((Card c) => c.IsDevice, "device", true, false, null, null), this.H - 1);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(routine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(routine);
                yield return null;
            }

            if (this.TurnTaker.IsChallenge)
            {
                // In challenge mode, the deck is reshuffled until its top card is not a Trap, so
                // setup never leaves a trap ready to detonate.
                while (this.TurnTaker.Deck.TopCard.IsTrap)
                {
                    routine = this.GameController.ShuffleCards(this.TurnTaker.Deck, null);
                    if (UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(routine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(routine);
                        yield return null;
                    }
                }
                // After the reshuffles, every Trap still in the deck is turned face up, which is
                // what makes challenge-mode traps detonate once they reach the top.
                foreach (Card card in this.FindCardsWhere((Card c) => c.IsTrap && c.Location == this.TurnTaker.Deck))
                {
                    card.SetFaceUp(true);
                }
            }
        }

        public override void AddTriggers()
        {
            // Each of the four tracking triggers runs Before its action and only while
            // _challengeModeAction is null, so just the first qualifying play, shuffle, reveal or
            // move of the top card is recorded.
            if (this.GameController.Game.IsChallenge)
            {
                //Keeps track of any action caused by Ambuscade that matters
                Trigger<PlayCardAction> keepTrackP = new Trigger<PlayCardAction>(this.GameController, (PlayCardAction m) => _challengeModeAction == null && m.CardToPlay == TurnTaker.Deck.TopCard, this.KeepTrackOfActionResponse, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.Before, CharacterCardController.GetCardSource());
                GameController.AddTrigger(keepTrackP);

                Trigger<ShuffleCardsAction> keepTrackS = new Trigger<ShuffleCardsAction>(this.GameController, (ShuffleCardsAction s) => _challengeModeAction == null && s.Location == TurnTaker.Deck, this.KeepTrackOfActionResponse, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.Before, CharacterCardController.GetCardSource());
                GameController.AddTrigger(keepTrackS);

                Trigger<RevealCardsAction> keepTrackR = new Trigger<RevealCardsAction>(this.GameController, (RevealCardsAction r) => _challengeModeAction == null && r.SearchLocation == TurnTaker.Deck, this.KeepTrackOfActionResponse, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.Before, CharacterCardController.GetCardSource());
                GameController.AddTrigger(keepTrackR);

                // A move of the top card to an off-to-the-side location is not recorded as a
                // tracked action.
                Trigger<MoveCardAction> keepTrackM = new Trigger<MoveCardAction>(this.GameController, (MoveCardAction m) => _challengeModeAction == null && m.CardToMove == TurnTaker.Deck.TopCard && !m.Destination.IsOffToTheSide, this.KeepTrackOfActionResponse, new TriggerType[] { TriggerType.Hidden }, TriggerTiming.Before, CharacterCardController.GetCardSource());
                GameController.AddTrigger(keepTrackM);

                // Fires After the recorded action finishes. For a play, it waits for the
                // CompletedCardPlayAction that wraps the recorded PlayCardAction. A bare
                // PlayCardAction never matches, so traps return only once the whole play is over.
                Trigger<GameAction> trapOffToTheSide = new Trigger<GameAction>(GameController, ga => _challengeModeAction != null && ((ga is CompletedCardPlayAction && _challengeModeAction == ((ga as CompletedCardPlayAction).PlayCardAction)) || ((!(ga is CompletedCardPlayAction) && !(ga is PlayCardAction)) && _challengeModeAction == ga)), this.ReturnOffToTheSideTrapsResponse, new TriggerType[] { TriggerType.MoveCard }, TriggerTiming.After, CharacterCardController.GetCardSource());
                GameController.AddTrigger(trapOffToTheSide);
            }

            // These three triggers all route to CheckForTrapResponse. They fire after a move of a
            // villain-owned card, before a play by the villain, and after a shuffle of a
            // villain-owned location.
            this.AddTrapTrigger((MoveCardAction move) => move.CardToMove.Owner == this.TurnTaker, TriggerTiming.After);

            this.AddTrapTrigger((PlayCardAction play) => play.TurnTakerController != null && play.TurnTakerController.TurnTaker == this.TurnTaker, TriggerTiming.Before);

            this.AddTrapTrigger((ShuffleCardsAction shuffle) => shuffle.Location.OwnerTurnTaker == this.TurnTaker, TriggerTiming.After);

            // A face-up Trap moved anywhere other than a deck goes to TrapMovedResponse.
            Trigger<MoveCardAction> moveTrigger = new Trigger<MoveCardAction>(GameController, m => m.CardToMove.IsTrap && m.CardToMove.IsFaceUp && !m.Destination.IsDeck, TrapMovedResponse, new TriggerType[1] { TriggerType.FlipCard }, TriggerTiming.After, new CardSource(CharacterCardController));
            GameController.AddTrigger(moveTrigger);
        }

        //Trap cards in the villain trash are turned face up
        private IEnumerator FlipTrapCardsFaceUpResponse(ShuffleTrashIntoDeckAction action)
        {
            var trapCards = FindCardsWhere(c => c.IsTrap && c.Location == TurnTaker.Trash);

            foreach (Card card in trapCards)
            {
                card.SetFaceUp(true);
            }
            yield return null;
            yield break;
        }

        private IEnumerator KeepTrackOfActionResponse(GameAction action)
        {
            //Keeps track of whatever action Ambuscade did when they did it.
            _challengeModeAction = action;
            yield return null;
            yield break;
        }

        private IEnumerator RegisterTrapResponse(PlayCardAction p)
        {
            _trapPlayOrder.Add(p.CardToPlay);
            yield return null;
            yield break;
        }

        /// <summary>
        /// Traps leave the list in the order they detonated and are moved to the villain trash one
        /// at a time. The loop stops early if the game ends.
        /// </summary>
        private IEnumerator ReturnOffToTheSideTrapsResponse(GameAction action)
        {
            while (!this.GameController.IsGameOver && this._trapPlayOrder.Count() > 0)
            {
                Card card = _trapPlayOrder.First<Card>();
                _trapPlayOrder.Remove(card);

                var coroutine = this.GameController.MoveCard(this, card, this.TurnTaker.Trash, false, false, true, null, false, null, null, null, false, false, null, false, false, CharacterCardController.GetCardSource());

                if (UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            //And clear the slate when done.
            _challengeModeAction = null;
            yield break;
        }

        /// <summary>
        /// Wraps the shared CheckForTrapResponse in a Hidden trigger for any action type, using the
        /// given criteria and timing.
        /// </summary>
        private void AddTrapTrigger<T>(Func<T, bool> criteria, TriggerTiming timing) where T : GameAction
        {
            var trigger = new Trigger<T>(this.GameController, criteria, this.CheckForTrapResponse, new TriggerType[] { TriggerType.Hidden }, timing, base.CharacterCardController.GetCardSource());
			GameController.AddTrigger(trigger);
        }

        private IEnumerator CheckForTrapResponse(GameAction action)
        {
            var card = TurnTaker.Deck.TopCard;
            // If a play card action is being checked, and there are at least 2 cards left in the deck,
            // check the second to top card so that traps will detonate right *before* destroying a trap
            if(action is PlayCardAction && TurnTaker.Deck.Cards.Count() >= 2)
            {
                // Before a play, the second card is examined because it becomes the top once the
                // played card leaves. For a deck of [A, T], playing A detonates T before A's play
                // resolves.
                card = TurnTaker.Deck.GetTopCards(2).ElementAt(1);
            }

            //If another event causes a detonation
            if (detonatingTraps.Contains(card))
            {
                // In challenge mode, a card already marked as detonating is unmarked here, so the
                // check below lets it detonate again.
                if (!TurnTaker.IsChallenge)
                {
                    //Supposed to be impossible. Given extreme improbability, consider this aesthetic.
                    Log.Warning("Double trap detonation!");
                }
                else
                {
                    detonatingTraps.Remove(card);
                }
            }

            //Also checks if it's traps because abilities
            if ((card != null && card.Owner == TurnTaker && card.IsTrap && card.IsFaceUp) && !detonatingTraps.Contains(card))
            {
                //Detonate this bad boy.
                detonatingTraps.Add(card);

                if(this.GameController.Game.IsChallenge)
                {
                    // Only challenge mode records the trap, for the later return to the trash.
                    this._trapPlayOrder.Add(card);
                }

                // This cast expects every face-up Trap owned by the villain to be run by a
                // TrapCardController.
                TrapCardController controller = (TrapCardController)GameController.FindCardController(card);

                Log.Debug(LogName.Trigger, $"{controller.Card.Title} is face-up on top of the villain deck!");

                var coroutine = GameController.SendMessageAction(controller.Card.Title + " is face-up on top of the villain deck!", Priority.High, new CardSource(controller), new Card[1]
                {
                    controller.Card
                });

                var trapFizzleCoroutine = controller.DealTrapDamage();

                var trapDiscarded = controller.DiscardAfterDetonation();

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                    yield return GameController.StartCoroutine(trapFizzleCoroutine);
                    yield return GameController.StartCoroutine(trapDiscarded);
                }
                else
                {
                    // Logging is forced on while the three steps run synchronously, and the
                    // previous Log.Silent value is restored afterwards.
                    bool logged = Log.Silent;
                    Log.Silent = false;
                    this.GameController.ExhaustCoroutine(coroutine);
                    this.GameController.ExhaustCoroutine(trapFizzleCoroutine);
                    this.GameController.ExhaustCoroutine(trapDiscarded);
                    Log.Silent = logged;
                    yield return null;
                }
                // Unmarking the card lets it detonate again on a later check if it returns face up
                // to the top.
                detonatingTraps.Remove(card);
            }
            yield return null;
        }

        private IEnumerator TrapMovedResponse(MoveCardAction m)
        {
            //No point in traps tipping their hats like this in the real game.
            if (!this.TurnTaker.IsChallenge)
            {
                // Outside challenge mode, a face-up Trap that leaves to any non-deck location is
                // turned face down again.
                m.CardToMove.SetFaceUp(false);
            }
            yield return null;
            yield break;
        }
    }
}
