/*
 * At the end of its owner's turn, reveals the top card of each active hero's deck, then either
 * plays it or discards it. A One-shot, or a limited card that already has a copy in play, is
 * announced and sent to its owner's trash. Any other revealed card is played. Heroes that are
 * incapacitated, out of the game, or have an empty deck are skipped.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.FreedomTower
{
    public class MissionControlCardController : CardController
    {

        #region Constructors	

        public MissionControlCardController(Card card, TurnTakerController turnTakerController)
         :base(card, turnTakerController)
        {
        }
        #endregion		

        #region Public Methods
        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger(
                tt => tt == TurnTaker,
                (PhaseChangeAction p) => RevealAndPlayOrDiscardResponse(p),
                TriggerType.RevealCard
                );
        }

        #endregion Public Methods	

        #region Private Methods	
        private IEnumerator RevealAndPlayOrDiscardResponse(PhaseChangeAction p)
        {
            // Because the filter requires a deck with cards, RevealCards is asked for one card
            // only when there is one to reveal.
            foreach (HeroTurnTakerController ttc in this.FindActiveHeroTurnTakerControllers().Where(h=> !h.HeroTurnTaker.IsIncapacitatedOrOutOfGame && h.TurnTaker.Deck.HasCards))
            {
                // A new list is created for each hero, so a card revealed for one hero is never
                // read for the next.
                List<Card> storedResults = new List<Card>();
                IEnumerator coroutine = base.RevealCards(ttc.TurnTaker.Deck, 1, storedResults);
                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Guards against a reveal that stored nothing.
                if (storedResults.FirstOrDefault() != null)
                {
                    Card card = storedResults.FirstOrDefault();
                    // For example, a limited card with a copy already in play is discarded rather
                    // than played. A non-limited Ongoing card is played.
                    if (card.IsOneShot || base.GameController.IsLimitedAndInPlay(card))
                    {
                        // The message is sent before the discard, with the revealed card attached
                        // to it.
                        coroutine = base.SendMessage(base.Card.Title + " reveals and discards " + card.Title + ".", Priority.High, new Card[]
                        {
                            card
                        }, false);
                        if (UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        // The revealed card goes to its owner's trash, not to the trash of the
                        // deck's turn taker.
                        coroutine = base.MoveCard(card, card.Owner.Trash, false, false, false, true, false, null, base.TurnTaker, null, false, false, false);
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
                        // Plays the revealed card directly from the reveal.
                        coroutine = base.PlayCard(card, true, null, false, null, false, null);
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
            }
            yield break;
        }
        #endregion Private Methods	


        #region RCCs


        #endregion
    }
}
