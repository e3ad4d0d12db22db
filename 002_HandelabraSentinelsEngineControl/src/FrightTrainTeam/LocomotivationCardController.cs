/*
 * When played, this card reveals villain deck cards until a non-nemesis card turns up, puts that
 * card into play and discards the rest. It then heals the villain character card 5 HP if exactly
 * one nemesis card was counted among the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.FrightTrainTeam
{
    public class LocomotivationCardController : CardController
    {
        public LocomotivationCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Reveal cards from the villain deck until a non-nemesis card is revealed. Put that non-nemesis card into play and discard the rest.
            List<Card> storedResults = new List<Card>();
            // The nemesis count below is taken from storedResults. For example, if the results
            // hold nemesis, nemesis, then a non-nemesis card, the count is 2 and there is no heal.
            IEnumerator revealCoroutine = RevealCards_PutSomeIntoPlay_DiscardRemaining(TurnTaker.Deck, 1, new LinqCardCriteria(c => !c.IsNemesis, "not nemesis"), true, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(revealCoroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(revealCoroutine);
                yield return null;
            }

            // If only 1 nemesis is revealed, gain 5 HP.
            if (storedResults.Where(c => c.IsNemesis).Count() == 1)
            {
                // The heal goes to the villain character card, not to this card.
                IEnumerator healCoroutine = GainHP(CharacterCard, 5);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(healCoroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(healCoroutine);
                    yield return null;
                }
            }
        }
    }
}
