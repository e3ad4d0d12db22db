/*
 * Victim card that acts at the start of the environment turn. It offers an optional play of the
 * top card of its turn taker's deck, and moves itself under the Safe House if a card was actually
 * played. The inherited when-destroyed trigger stays in place through base.AddTriggers, and the
 * move uses VictimCardController's PutThisCardUnderSafeHouse. The response hands two lists to
 * PlayTopCardOfDeck and reads them afterwards to choose between moving, sending a message, or
 * doing nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Spite
{
    //~Good Samaritan at start of environment turn, play top villain card, if a card entered play, Good Samaritan moves under Safe House
	public class GoodSamaritanCardController : VictimCardController
	{
		public GoodSamaritanCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

        /// <summary>
        /// Playing the card has no effect by itself; everything it does comes from its triggers.
        /// </summary>
        public override IEnumerator Play()
        {
            yield break;
        }

        public override void AddTriggers()
        {
            // Keeps the shared when-destroyed trigger from the base class; leaving this call out
            // would drop it.
            base.AddTriggers();

            // Matches only the environment's turn taker, which is looked up each time the trigger
            // is checked.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == GameController.FindEnvironmentTurnTakerController().TurnTaker, (PhaseChangeAction pca) => this.PlayTopVillainCardToSaveVictim(pca), new[] { TriggerType.PlayCard, TriggerType.MoveCard });
        }

        private IEnumerator PlayTopVillainCardToSaveVictim(PhaseChangeAction action)
        {
            // If the turn taker cannot play cards, no play is offered and the else branch explains
            // why the card stays where it is.
            if (base.CanPlayCards(this.TurnTakerController))
            {
                // PlayTopCardOfDeck fills these two lists, with the cards played and the answer to
                // the optional prompt, for the checks below.
                List<Card> playedCard = new List<Card>();
                List<bool> optionalAnswerWasYes = new List<bool>();
                IEnumerator coroutine = PlayTopCardOfDeck(this.TurnTakerController, optional: true, playedCards: playedCard, optionalAnswerWasYes: optionalAnswerWasYes);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }

                // If the play left this card about to be destroyed, it is not moved, so the
                // destruction goes ahead.
                if (!WillBeDestroyed(Card))
                {
                    // A non-null first entry means a card really entered play, and only then does
                    // this card leave for the Safe House.
                    if (playedCard.FirstOrDefault() != null)
                    {
                        coroutine = PutThisCardUnderSafeHouse();

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }
                    }
                    else if (optionalAnswerWasYes.Count > 0 && optionalAnswerWasYes.First())
                    {
                        coroutine = SendMessage("A villain card was not played, so Good Samaritan does not move under the Safe House.", Priority.Low, new[] { Card });
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }
                    }
                }
            }
            else
            {
                IEnumerator coroutine = SendMessage("Spite cannot play cards, so Good Samaritan cannot move under the Safe House.", Priority.Low, new[] { Card });
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
