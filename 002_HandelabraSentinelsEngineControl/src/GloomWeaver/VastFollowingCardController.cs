/*
 * Reveals the owner's trash, as long as it holds at least one card, and lets up to H relic or
 * cultist cards be put into play while the rest are discarded. If the trash is empty, it posts a
 * low-priority message instead. Both branches finish before the last step, so the top card of the
 * villain deck is played whether or not the trash was empty.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class VastFollowingCardController : CardController
    {
        public VastFollowingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            //If the villain trash is not empty
            if (FindCardsWhere(c => c.Location == base.TurnTaker.Trash).Count() > 0)
            {
                //"Look through the villain trash.
                //Choose up to {H} cultist and/or relic cards.
                //Put them into play and discard the rest."
                IEnumerator coroutine;
                // The nullable limit of H caps how many matching cards may be chosen. The criteria
                // accept any card that is either a relic or a cultist. Example: with H = 3 and
                // five matching cards in the trash, at most three go into play.
                coroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(base.TurnTaker.Trash, new int?(H), new LinqCardCriteria((Card c) => c.IsRelic || c.IsCultist, "relic or cultist"));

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
            else
            {
                // This branch only informs the players; no card moves on it.
                IEnumerator coroutine = SendMessage("There are no cards in GloomWeaver's trash to reveal.", Priority.Low);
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

            //Then play the top card of the villain deck.
            IEnumerator play = PlayTheTopCardOfTheVillainDeckResponse(null);

            // Passing null means the top-card play is not tied to any triggering action. It runs
            // after whichever branch above has completed.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(play);
            }
            else
            {
                GameController.ExhaustCoroutine(play);
                yield return null;
            }
        }
    }
}
