/*
 * Card that draws one card when played. At the start of its owner's turn it destroys itself, and a
 * before-destroy hook draws two more cards. The hook is added just before the destruction and
 * removed right after, so it only covers that one self-destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Unity
{
    public class SupplyCrateCardController : CardController
    {
        public SupplyCrateCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The draw is exhausted or awaited before the method ends. The trailing null yield has no
        /// effect on the result.
        /// </summary>
        public override IEnumerator Play()
        {
            IEnumerator coroutine = this.DrawCard(HeroTurnTaker, false, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield return null;
            yield break;
        }

        public override void AddTriggers()
        {
            // Only the owner's own start of turn triggers the destruction.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, new Func<PhaseChangeAction, IEnumerator>(DestroyToDrawResponse), new[] { TriggerType.DestroyCard, TriggerType.DrawCard });
        }

        /// <summary>
        /// Order matters here. The hook must be registered before DestroyCard runs so the draw
        /// happens as part of that destruction.
        /// </summary>
        private IEnumerator DestroyToDrawResponse(PhaseChangeAction phase)
        {
            // The returned delegate is kept so this same hook can be passed to RemoveDestroyAction
            // later.
            Func<GameAction, IEnumerator> action = this.AddBeforeDestroyAction(new Func<GameAction, IEnumerator>(this.Draw2CardsResponse));
            IEnumerator destroy = DestroyCard(Card, true, null, null, null, null, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroy);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroy);
                yield return null;
            }
            // Removing the hook after the destruction keeps a later destruction of this card from
            // also drawing 2.
            this.RemoveDestroyAction(BeforeOrAfter.Before, action);
            yield break;
        }

        private IEnumerator Draw2CardsResponse(GameAction action)
        {
            IEnumerator coroutine = this.DrawCards(base.HeroTurnTakerController, 2, false, false, null, true, null);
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
