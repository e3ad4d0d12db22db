/*
 * Game action that, on success, removes one status effect through the controller's status effect
 * manager; the card-source constructor also records which card caused it.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class ExpireStatusEffectAction : GameAction
    {
        public ExpireStatusEffectAction(GameController gameController, StatusEffect effect)
            : base(gameController)
        {
            StatusEffect = effect;
        }

        public ExpireStatusEffectAction(CardSource cardSource, StatusEffect effect)
            : this(cardSource.GameController, effect)
        {
            this.CardSource = cardSource;
        }

        public StatusEffect StatusEffect { get; private set; }

        public bool ShowMessage { get; private set; }

        /// <summary>
        /// Removal happens before the single yield, so the effect is gone after the coroutine's
        /// first step.
        /// </summary>
        protected override IEnumerator DoActionOnSuccess()
        {
            GameController.StatusEffectManager.RemoveStatusEffect(StatusEffect);
            yield return null;
        }
    }
}
