/*
 * Runs an ongoing weapon that fires at the start of its owner's turn and must be paid for at the
 * end of it. The start trigger lets the player pick a target to take 2 projectile damage from the
 * hero character card. The end trigger offers an optional discard, and the card is destroyed when
 * no card was discarded, whether the player declined or had an empty hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class GatlingGunCardController : CardController
    {
        public GatlingGunCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DiscardOrDestroyResponse, new[]
            {
                TriggerType.DiscardCard,
                TriggerType.DestroyCard
            });
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The damage comes from the hero character card, not from this card.
            IEnumerator e = SelectTargetAndDealDamage(CharacterCard, 2, DamageType.Projectile);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        private IEnumerator DiscardOrDestroyResponse(PhaseChangeAction phaseChange)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // The true argument makes the discard optional. Results land in storedResults for the
            // check below.
            IEnumerator discard = SelectAndDiscardCard(HeroTurnTakerController, true, null, storedResults, SelectionType.DiscardCard);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(discard);
            }
            else
            {
                GameController.ExhaustCoroutine(discard);
                yield return null;
            }
            // DidDiscardCards reads the stored actions, so the card stays in play only if a
            // discard actually happened.
            if (!DidDiscardCards(storedResults))
            {
                IEnumerator destroy = DestroyCard(Card);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroy);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroy);
                    yield return null;
                }
            }
        }
    }
}
