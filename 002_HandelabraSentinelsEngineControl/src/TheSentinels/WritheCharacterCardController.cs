/*
 * Writhe's power: the player picks a deck, its top card is revealed, and the player then discards
 * that card or puts it back on the deck. The chosen deck passes from the first step to the second
 * through a SelectLocationDecision list.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
    public class WritheCharacterCardController : SentinelHeroCharacterCardController
    {

        public WritheCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Writhe: Reveal the top card of a deck. Discard it or put it back.
            List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
            // The predicate accepts every location, so any deck the selection offers may be
            // chosen.
            IEnumerator coroutine = SelectADeck(DecisionMaker, SelectionType.RevealCardsFromDeck, (Location l) => true, storedResults);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Null when no deck was chosen, which skips the reveal.
            Location selectedDeck = GetSelectedLocation(storedResults);

            if (selectedDeck != null)
            {
                // The helper reveals the top card and applies the discard-or-return choice.
                coroutine = RevealCard_DiscardItOrPutItOnDeck(DecisionMaker, selectedDeck, false);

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
        }
    }
}
