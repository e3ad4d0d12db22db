/*
 * Places this card over a room card. When its play location is determined, the decision maker
 * picks a room in play, the room is moved under this card, and this card takes over the room's
 * play index. With no room in play, the destination is off to the side, and RunIfUnableToEnterPlay
 * may play the top environment card before shuffling this card back into the deck. While in play,
 * the card adds 1 to damage dealt by villain targets. Before it leaves play, the cards under it go
 * back to the play area, the play index is handed back, and their triggers are re-added.
 */
using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.FreedomTower
{
    public class EntryPointCardController : CardController
    {

        #region Constructors	

        public EntryPointCardController(Card card, TurnTakerController turnTakerController)
         :base(card, turnTakerController)
        {
            // Shows the cards currently under this card, which are the room it covered.
            this.SpecialStringMaker.ShowListOfCards(new LinqCardCriteria((Card c) => c.IsUnderCard && c.Location == this.Card.UnderLocation, "under this card"));
        }
        #endregion		

        #region Public Methods
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            
            // Any room card that is in play and has game text is a candidate.
            IEnumerable<Card> rooms = FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsRoom);
            if (rooms.Count() > 0)
            {
                
                List<SelectCardDecision> storedResultsDecision = new List<SelectCardDecision>();
                // The decision maker must pick one room. The decision is stored so the move below
                // can cite it as its decision source.
                IEnumerator coroutine = base.SelectCard(this.DecisionMaker, SelectionType.MoveCardAboveCard, rooms, storedResultsDecision, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    // Outside Unity the coroutine is run to completion at once, then a single null
                    // is yielded so this iterator still advances one step. The same pattern
                    // repeats after every coroutine in this file.
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                Card selected = base.GetSelectedCard(storedResultsDecision);
                // If nothing was selected, no room is moved, but the play-area destination below
                // is still recorded.
                if (selected != null)
                {
                    // Moves the room under this card, so it travels with this card rather than
                    // sitting in the play area.
                    coroutine = base.MoveCard(selected, this.Card.UnderLocation, false, false, false, true, false, GenericListExtensions.CastEnumerable<SelectCardDecision, IDecision>(storedResultsDecision), null, null, false, false, false);
                    if (UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    // This card takes the room's place in play order, and the room's index is
                    // cleared while it is under the card. PutRoomCardBackIntoPlayResponse reverses
                    // this swap.
                    this.Card.PlayIndex = selected.PlayIndex;
                    selected.PlayIndex = null;
                }
                // storedResults may be null. When it is given, it receives exactly one
                // destination, here the play area.
                if (storedResults != null)
                {
                 storedResults.Add(new MoveCardDestination(this.TurnTaker.PlayArea, false, false, false));
                }
            }
            else if (storedResults != null)
            {
                // With no room in play, the recorded destination is off to the side instead of the
                // play area.
                storedResults.Add(new MoveCardDestination(this.TurnTaker.OffToTheSide, false, false, false));
            }
            yield return null;
            yield break;
        }
        public override void AddTriggers()
        {
            // Only damage whose source is a villain target is raised, by 1. For example, 3 becomes
            // 4.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dda) => dda.DamageSource.IsTarget && dda.DamageSource.IsVillain;
            this.AddIncreaseDamageTrigger(criteria, 1);
            // The restore step runs before this card leaves play, while the room is still under
            // it.
            this.AddBeforeLeavesPlayActions(new Func<GameAction, IEnumerator>(this.PutRoomCardBackIntoPlayResponse));
        }

        #endregion Public Methods	

        #region Private Methods	

        /// <summary>
        /// Takes a copy of the under-card list first, because each MoveCard changes
        /// UnderLocation.Cards while the loop is running.
        /// </summary>
        private IEnumerator PutRoomCardBackIntoPlayResponse(GameAction action)
        {
            List<Card> cards = this.Card.UnderLocation.Cards.ToList();
            foreach (Card card in cards)
            {
                IEnumerator coroutine = base.MoveCard(card, this.TurnTaker.PlayArea, false, false, false, false, false, null, null, null, false, false, false);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Hands this card's play index to the restored card and then clears its own. If
                // several cards are under it, only the first gets an index; later ones receive
                // null.
                card.PlayIndex = this.Card.PlayIndex;
                this.Card.PlayIndex = null;
                // Re-adds all of the restored card's triggers once it is back in the play area.
                this.FindCardController(card).AddAllTriggers();
            }
        }
        public override IEnumerator RunIfUnableToEnterPlay()
        {
            // Looks for any card other than Entry Point in the environment trash or deck. If one
            // is found, sends a message and plays the top card of the deck; otherwise it only
            // sends a message. In both branches this card then goes back into the deck, and the
            // deck is shuffled.
            if (TurnTaker.Trash.Cards.Any(c => c.Identifier != "EntryPoint") || TurnTaker.Deck.Cards.Any(c => c.Identifier != "EntryPoint"))
            {
                IEnumerator coroutine = this.GameController.SendMessageAction("There are no room cards in play to put " + this.Card.Title + " on. Playing the top card of the environment deck...", Priority.Medium, GetCardSource(), null, true);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                coroutine = this.PlayTopCardOfDeck(this.TurnTakerController);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Moves this card into the deck directly through the turn taker model rather than
                // through a coroutine, then shuffles the deck.
                this.TurnTaker.MoveCard(this.Card, this.TurnTaker.Deck, false, 0, true, false);
                coroutine = this.ShuffleDeck(this.DecisionMaker, this.TurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            else
            {
                // This message is sent at High priority, while the branch above uses Medium.
                IEnumerator coroutine = this.SendMessage("There are no room cards in play to put " + this.Card.Title + " on, and there are no non-\"Entry Point\" cards in the environment deck and trash to play.", Priority.High, null, true);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                this.TurnTaker.MoveCard(this.Card, this.TurnTaker.Deck, false, 0, true, false);
                coroutine = this.ShuffleDeck(this.DecisionMaker, this.TurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }

        #endregion Private Methods	

        #region RCCs


        #endregion
    }
}
