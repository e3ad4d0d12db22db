/*
 * Environment trap with two effects on its owner's turn. At the start, it deals the lowest-HP
 * target 3 melee damage. At the end, a hero may give up one of their equipment cards to destroy
 * the trap. The two special strings show the hero equipment in play and the current lowest-HP
 * target, which are what players need for both choices.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class SpikeTrapCardController : CardController
    {
        public SpikeTrapCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowListOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsHero && IsEquipment(c), "hero equipment", true, false), null);
            SpecialStringMaker.ShowLowestHP(1, null, null);
        }
        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DestroyEquipmentResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.DealDamage });
            AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }
        // At the end of the environment turn: a hero may destroy 1 of their equipment cards. If one is destroyed, destroy this card.
        private IEnumerator DestroyEquipmentResponse(PhaseChangeAction phaseChange)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // The two true flags let the heroes decline, matching the "may" in the card text.
            // Destroy results collect in storedResults so the outcome can be tested after the
            // decision finishes.
            IEnumerator coroutine = SelectHeroToDestroyTheirCard(DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true, false), true, true, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // Only an actual destruction counts. If the heroes decline or the destroy does not
            // happen, the trap stays in play.
            if (DidDestroyCard(storedResults))
            {
                coroutine = DestroyCard(this.Card, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
        // At the start of the environment turn: This card deals the target with the lowest HP 3 melee damage.
        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // Ranking 1 picks the single lowest-HP target. The criteria accept any target, so
            // heroes, villains and environment targets alike can be hit.
            IEnumerator coroutine = DealDamageToLowestHP(base.Card, 1, (Card card) => card.IsTarget, 3, DamageType.Melee);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }
    }
}
