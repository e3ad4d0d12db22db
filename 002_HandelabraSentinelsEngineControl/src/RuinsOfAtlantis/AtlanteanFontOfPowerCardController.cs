/*
 * Environment card that, at the end of its own turn, announces itself and then plays the top card
 * of every villain and hero deck in turn order. At the start of its own next turn it destroys
 * itself. Because both triggers key on this card's turn taker, the card normally gets one
 * end-of-turn play between entering and leaving.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.RuinsOfAtlantis
{
    public class AtlanteanFontOfPowerCardController : CardController
    {
        public AtlanteanFontOfPowerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.PlayCardsResponse, TriggerType.PlayCard);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard);
        }

        private IEnumerator PlayCardsResponse(PhaseChangeAction p)
        {
            // The message goes out first, so players see the announcement before any deck plays a
            // card.
            IEnumerator messageCoroutine = this.SendMessage(base.Card.Title + " plays the top card of each villain and hero deck.");
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(messageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(messageCoroutine);
                yield return null;
            }

            // The criteria excludes only the environment, so every other turn taker's deck plays
            // its top card.
            messageCoroutine = PlayTopCardOfEachDeckInTurnOrder((TurnTakerController ttc)=> !ttc.TurnTaker.IsEnvironment, TurnTaker);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(messageCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(messageCoroutine);
                yield return null;
            }

            yield break;
        }

    }
}
