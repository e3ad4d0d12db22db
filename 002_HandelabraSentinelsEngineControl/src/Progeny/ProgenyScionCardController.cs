/*
 * Shared play sequence for scion cards. It first runs the subclass's ProgenyScionPlay step. The
 * villain character card then deals 1 damage of the subclass's DamageType to hero targets.
 * Finally, if the number of scions in play has reached the limit, another scion is chosen and
 * destroyed.
 */
using System;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Progeny
{
    public abstract class ProgenyScionCardController : CardController
    {
        /// <summary>
        /// Runs before the shared damage step, so a subclass can inspect the turn's earlier state
        /// before this play adds damage.
        /// </summary>
        public abstract IEnumerator ProgenyScionPlay();
        public ProgenyScionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        /// <summary>
        /// Each subclass sets this in its constructor. It is read when the entry damage is dealt.
        /// </summary>
        protected DamageType DamageType { get; set; }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = this.ProgenyScionPlay();
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            coroutine = base.DealDamage(this.CharacterCard, (Card c) => c.IsHero, 1, this.DamageType, false, false, null, null, null, false, null, null, false);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // This card is already in play here, so it is included in the count.
            int scionsInPlay = base.FindCardsWhere((Card c) => c.IsScion && c.IsInPlay).Count<Card>();
            // Example: outside a challenge game the limit is 3. Playing the third scion gives 3 >=
            // 3, so another scion is destroyed, leaving 2.
            int scionLimit = this.IsGameChallenge ? 5 : 3;
            if (scionsInPlay >= scionLimit)
            {
                // This card is excluded, so the newly played scion always survives the check.
                coroutine = base.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsScion && c != this.Card, "scion", true, false, null, null), false, null);
                if (this.UseUnityCoroutines)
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
    }
}
