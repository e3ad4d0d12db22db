/*
 * One-shot card that switches the hero back to normal form, then heals the character card by 1 HP
 * and draws a card. Last, it lets the player take one card from the trash into hand, where that
 * card must not be a copy of this card.
 */
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class RestAndRecoverCardController : SkyScraperOneShotCardController
    {
        public RestAndRecoverCardController(Card card, TurnTakerController turnTakerController) : base(card,turnTakerController)
        {
            // Shows the trash count, which is the pool the return step picks from.
            SpecialStringMaker.ShowNumberOfCardsAtLocation(TurnTaker.Trash);
            // Same value as the base default, set again explicitly.
            SwitchToForm = NormalCharacterCard;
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
            // The three coroutines are built here and started below in the order heal, draw,
            // restore.
            IEnumerator heal = GainHP(CharacterCard, 1);
            IEnumerator draw = DrawCard(HeroTurnTaker);
            // Compares Identifier rather than the card object, so every copy of this card is
            // excluded, not only this one.
            IEnumerator restore = base.SelectCardFromLocationAndMoveIt(DecisionMaker, TurnTaker.Trash, new LinqCardCriteria((Card c) => c.Identifier != Card.Identifier, "other than Rest and Recover", false, true), HeroTurnTaker.Hand);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(heal);
                yield return GameController.StartCoroutine(draw);
                yield return GameController.StartCoroutine(restore);
            }
            else
            {
                // On the inline path all three run to completion before the single yield.
                GameController.ExhaustCoroutine(heal);
                GameController.ExhaustCoroutine(draw);
                GameController.ExhaustCoroutine(restore);
                yield return null;
            }
            yield break;
        }
    }
}
