/*
 * Controls the Osiris god card. Its Ankh action makes each player discard 1 card, after which each
 * hero character card deals itself 1 psychic damage. While incapacitated, at the start of its
 * turn-taker's turns it finds the non-character target with the lowest HP and destroys it. If
 * there is no such target, it posts a low-priority message instead. The flipped side's special
 * string shows the same lowest-HP target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;


namespace Handelabra.Sentinels.Engine.Controller.TheEnnead
{
    public class OsirisCardController : EnneadGodCharacterCardController
    {
        public OsirisCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Passes the method group directly, with discard and damage as the trigger types.
            AddSymbolAction(new string[] { Ankh },
                DiscardAndDamageResponse,
                new TriggerType[] { TriggerType.DiscardCard, TriggerType.DealDamage }
            );

            // Shown only while flipped, matching the target chosen by
            // DestroyTargetWithLowestHPResponse.
            SpecialStringMaker.ShowLowestHP(1, null, new LinqCardCriteria((Card c) => !c.IsCharacter, "non-character"))
                .Condition = () => Card.IsFlipped;
        }

        private IEnumerator DiscardAndDamageResponse()
        {
            // The discard is run before the self-damage.
            IEnumerator eachPlayerDiscardCoroutine = EachPlayerDiscardsCards(1, 1);
            // Each hero character card is both the source and the target of its own 1 psychic
            // damage.
            IEnumerator dealDamageCoroutine = DealDamageToSelf((Card c) => c.IsHeroCharacterCard, 1, DamageType.Psychic);
            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(eachPlayerDiscardCoroutine);
                yield return GameController.StartCoroutine(dealDamageCoroutine);
            } else {
                GameController.ExhaustCoroutine(eachPlayerDiscardCoroutine);
                GameController.ExhaustCoroutine(dealDamageCoroutine);
                yield return null;
            }
        }

        protected override ITrigger AddIncapacitatedTrigger()
        {
            return this.AddStartOfTurnTrigger(tt => tt == TurnTaker, DestroyTargetWithLowestHPResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyTargetWithLowestHPResponse(PhaseChangeAction p)
        {
            // FindTargetWithLowestHitPoints fills this list; it stays empty when no non-character
            // target exists.
            List<Card> storedResults = new List<Card>();
            IEnumerator findTargetCoroutine = FindTargetWithLowestHitPoints(
                1,
                c => !c.IsCharacter,
                storedResults
            );

            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(findTargetCoroutine);
            } else {
                GameController.ExhaustCoroutine(findTargetCoroutine);
                yield return null;
            }

            // Holds whichever ending coroutine the branch below picks, so it can be run by the
            // same UseUnityCoroutines switch.
            IEnumerator endResponse;

            // For example, with only character cards in play, the list is empty and the message
            // branch runs.
            if (DidFindCard(storedResults))
            {
                Card card = storedResults.First();
                // Destroys the first found card, with a message naming both titles.
                endResponse = DestroyCard(card, false, null, Card.Title+" destroys "+card.Title+"!");
            } else {
                endResponse = SendMessage("There are no non-character cards in play for "+Card.Title+" to destroy.", Priority.Low, null, true);
            }

            if (base.UseUnityCoroutines) {
                yield return GameController.StartCoroutine(endResponse);
            } else {
                GameController.ExhaustCoroutine(endResponse);
                yield return null;
            }
        }
    }
}
