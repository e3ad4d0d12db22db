/*
 * Card with two turn-based effects, both for its own turn taker. At the end of that turn it hits
 * every card with at least 10 HP for 2 toxic, then again for 3 toxic, in that order. At the start
 * of that turn each player may discard up to one card. Each player who did discard then picks an
 * environment card to destroy.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
    public class ToxicSludgeCardController : CardController
    {
        public ToxicSludgeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger(tt => tt == this.TurnTaker, DealDamageTwiceResponse, TriggerType.DealDamage);
            AddStartOfTurnTrigger(tt => tt == this.TurnTaker, DiscardToDestroyResponse, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        private IEnumerator DealDamageTwiceResponse(PhaseChangeAction action)
        {
            // A card at exactly 10 HP qualifies, because the test is >=. The coroutines run one
            // after the other, first the 2 damage and then the 3 damage.
            IEnumerator coroutine = DealDamage(this.Card, (Card c) => c.HitPoints.Value >= 10, 2, DamageType.Toxic);
            IEnumerator coroutine2 = DealDamage(this.Card, (Card c) => c.HitPoints.Value >= 10, 3, DamageType.Toxic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
                yield return GameController.StartCoroutine(coroutine2);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                GameController.ExhaustCoroutine(coroutine2);
                yield return null;
            }

            yield break;
        }

        private IEnumerator DiscardToDestroyResponse(PhaseChangeAction phaseChange)
        {
            var storedResults = new List<DiscardCardAction>();
            // A minimum of 0 and a maximum of 1 make the discard optional for each player. Every
            // result is collected in storedResults for the count and filter below.
            IEnumerator coroutine = EachPlayerDiscardsCards(0, 1, storedResults, true, null, true, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (GetNumberOfCardsDiscarded(storedResults) > 0)
            {
                // One destroy choice is offered per recorded discard, made by the player who
                // discarded. The guard above only checks that the total discarded is above zero,
                // so entries that did not discard are filtered out here.
                var discards = storedResults.Where(d => d.WasCardDiscarded).Select(d => d.HeroTurnTakerController);
                foreach (var discard in discards)
                {
                    // Runs once per discarding player, with that player choosing, so two discards
                    // give two separate destroy choices.
                    coroutine = SelectAndDestroyCard(discard, new LinqCardCriteria((c) => c.IsEnvironment, "environment"), true);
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
            yield break;
        }
    }
}
