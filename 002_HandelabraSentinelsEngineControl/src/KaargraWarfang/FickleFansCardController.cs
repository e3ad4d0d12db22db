/*
 * Play effect on the two favor pools. When their values differ, H tokens move from the larger pool
 * into the smaller one. When they are equal, every target deals 1 psychic damage to itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class FickleFansCardController : BloodswornCardController
    {
        public FickleFansCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // Both values are read once, before any tokens move, so the comparison uses the counts
            // from when the card was played.
            int bloodswornCurrent = this.BloodswornFavorPool.CurrentValue;
            int heroesCurrent = this.HeroFavorPool.CurrentValue;
            {
                IEnumerator e;
                if (bloodswornCurrent != heroesCurrent)
                {
                    // For example, with Bloodsworn 5 and heroes 2, 5 > 2, so tokens move from the
                    // Bloodsworn pool to the hero pool; with 2 and 5 they move the other way.
                    if (bloodswornCurrent > heroesCurrent)
                    {
                        e = this.MoveTokensFromPoolToPool(this.BloodswornFavorPool, this.HeroFavorPool, this.H);
                    }
                    else
                    {
                        e = this.MoveTokensFromPoolToPool(this.HeroFavorPool, this.BloodswornFavorPool, this.H);
                    }

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(e);
                    }
                }
                else
                {
                    // Equal pools, such as 3 and 3, land here. The criteria accepts every card, so
                    // all targets take the damage.
                    e = this.DealDamageToSelf((Card c) => true, 1, DamageType.Psychic);

                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(e);
                    }
                }
            }
        }
    }
}
