/*
 * At the start of its owner's turn, each player may discard up to one card, and then the character
 * card deals every hero H infernal damage, reduced by the total number of cards discarded. The
 * response runs these two steps in order. It passes the discard results through a local list, so
 * the damage amount is worked out only after every discard has finished.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.GloomWeaver
{
    public class GrimoireOfCursesCardController : CardController
    {
        public GrimoireOfCursesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            //"At the start of your turn, each player may discard up to 1 card. GloomWeaver deals each hero {H} infernal damage, reduced by the number of cards discarded."
            AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DiscardAndDealDamageResponse, new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.DealDamage
            });
        }

        private IEnumerator DiscardAndDealDamageResponse(PhaseChangeAction phaseChange)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // Each player discards at least 0 and at most 1 card, so any player may skip. Every
            // discard is recorded into storedResults for the count below.
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, true, null, true);

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                // Outside Unity the coroutine runs to completion here, so storedResults is already
                // full before the discards are counted.
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Example: with H = 4 and two players discarding, each hero takes 4 - 2 = 2 infernal
            // damage.
            int discardedCount = GetNumberOfCardsDiscarded(storedResults);
            coroutine = DealDamage(CharacterCard, (Card c) => c.IsHero, H - discardedCount, DamageType.Infernal);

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
