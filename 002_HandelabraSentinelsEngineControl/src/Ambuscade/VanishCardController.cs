/*
 * When played, brings the card with identifier PersonalCloakingDevice into play if it is in a deck
 * or a trash, shuffling afterwards only when it was taken from a deck. If it is anywhere else
 * nothing moves, and a message says either that it is already in play or that it was not found in
 * this turn taker's deck or trash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Ambuscade
{
    public class VanishCardController : CardController
    {
        public const string PERSONAL_CLOAKING_DEVICE_IDENTIFIER = "PersonalCloakingDevice";

        public VanishCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        //When this card enters play, put the <card>Personal Cloaking Device</card> into play from the deck or trash. If it came from the deck, shuffle the deck.
        public override IEnumerator Play()
        {
            Card card;
            // The lookup is by identifier alone, so whichever controller the engine returns for it
            // decides which card is fetched.
            card = this.GameController.FindCardController(PERSONAL_CLOAKING_DEVICE_IDENTIFIER).Card;
            Location cloakLoc;
            // Saved before PlayCard moves the card, so the later deck check still knows where it
            // came from.
            cloakLoc = card.Location;
            if(cloakLoc.Name == LocationName.Trash || cloakLoc.Name == LocationName.Deck)
            {
                IEnumerator playE;
                playE = base.PlayCard(card, true);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(playE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(playE);
                    yield return null;
                }
                // E.g. taken from the trash: no shuffle; taken from the deck: the deck is
                // shuffled.
                if (cloakLoc.Name == LocationName.Deck)
                {
                    playE = base.ShuffleDeck(base.DecisionMaker, this.TurnTaker, false);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(playE);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(playE);
                        yield return null;
                    }
                }
            }
            else
            {
                string message;
                message = "The " + card.Title + " was not found in " + TurnTaker.Name + "'s deck nor trash.";
                // Replaces the not-found text only when the card is in play with game text; other
                // places, e.g. off to the side, keep the first message.
                if (card.IsInPlayAndHasGameText)
                {
                    message = "The " + card.Title + " is already in play.";
                }
                IEnumerator messageE = SendMessage(message);
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(messageE);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(messageE);
                    yield return null;
                }
            }
        }
    }
}
