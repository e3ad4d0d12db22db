/*
 * One-shot card that switches the hero to tiny form, lets the player return link cards in play to
 * their owners' hands, and then plays that many link or tiny cards from hand. The number returned
 * is read from stored move results, so returning none leads to a message instead of a play step.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class UndetectableRelinkingCardController : SkyScraperOneShotCardController
    {
        public UndetectableRelinkingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SwitchToForm = TinyCharacterCard;
            // Shows the count of link cards in play, the pool the return step chooses from.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsLink, "link"));
        }
        public override IEnumerator Play()
        {
            IEnumerator coroutine = base.Play();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            List<MoveCardAction> storedResults = new List<MoveCardAction>();
            // Each move is recorded in storedResults so the next step can count how many links
            // actually left play.
            coroutine = SelectAndReturnCardsToPlayersHands(DecisionMaker, null, new LinqCardCriteria((Card c) => c.IsLink, "link"), false, 0, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Counts the moves actually made; for example, two links returned gives times = 2.
            int times = GetNumberOfCardsMoved(storedResults);
            if(times > 0)
            {
                // times sets the number of plays, so returning two links allows two link or tiny
                // cards to be played from hand.
                coroutine = SelectAndPlayCardsFromHand(DecisionMaker, times, false, 0, new LinqCardCriteria((Card c) => c.IsLink || c.IsTiny, "link or tiny"));
            }
            else
            {
                // Reached whenever nothing was returned, including when the player chose to return
                // none.
                coroutine = SendMessage("No link cards were returned to " + TurnTaker.Name + "'s hand, so no cards will be played.", Priority.High);
            }
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
