/*
 * When played, runs three destructions in order through the decision maker: environment cards,
 * then hero ongoing cards, then equipment cards. H is passed as the count to each selection. Each
 * step finishes before the next begins.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public class BeginningOfTheEndCardController : CardController
    {
        public BeginningOfTheEndCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = base.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null), new int?(this.H), false, null, null, null, null);
            IEnumerator destroyOngoingsCoroutine = base.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing && c.IsHero, "hero ongoing", true, false, null, null), new int?(this.H), false, null, null, null, null);
            // Unlike the ongoing criteria above, this predicate has no IsHero check, so any card
            // that IsEquipment accepts can be chosen.
            IEnumerator destroyEquipmentCoroutine = base.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => base.IsEquipment(c), "equipment", true, false, null, null), new int?(this.H), false, null, null, null, null);
            // On the Unity path, each started coroutine is yielded so the engine waits for it.
            // Otherwise ExhaustCoroutine runs each one to completion in the same order, and a
            // single null is yielded afterwards.
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
                yield return base.GameController.StartCoroutine(destroyOngoingsCoroutine);
                yield return base.GameController.StartCoroutine(destroyEquipmentCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                base.GameController.ExhaustCoroutine(destroyOngoingsCoroutine);
                base.GameController.ExhaustCoroutine(destroyEquipmentCoroutine);
                yield return null;
            }
            yield break;
        }
    }
}
