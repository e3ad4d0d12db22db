using System;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{

    /// <summary>
    /// One-shot villain card: the power ban follows only when the hit hero character card was
    /// actually damaged; the gun damage and the power phase effect follow regardless.
    /// </summary>
    public class WalkThePlankCardController : CardController
    {
        public WalkThePlankCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroCharacterCardWithHighestHP(1, 1);
        }

        /**
         * Deal 1 hero character card with the highest HP 3 projectile damage. If that target is dealt damage by this card, it may not use its powers until the start of your next turn.
         * Then, the villain character card deals up to X targets 2 fire damage each, where X = the number of gun cards in play.
         * Then, that hero's player may not use powers during their power phase until the start of your next turn.
         */
        public override IEnumerator Play()
        {
            // Passes the callback so the follow-up runs per damage action with its result known;
            // exactly 1 hero character card is chosen.
            var coroutine = this.DealDamageToHighestHP(base.CharacterCard, 1, (Card card) => card.IsHeroCharacterCard, 3, DamageType.Projectile, false, false, null, 1, new Func<DealDamageAction, IEnumerator>(this.HeroCannotDealDamageStatusEffect), null, true);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        /// <summary>
        /// Adds the power ban only if damage was dealt; a fully reduced or prevented hit still gets
        /// the gun damage and the power phase effect.
        /// </summary>
        private IEnumerator HeroCannotDealDamageStatusEffect(DealDamageAction dd)
        {
            if (dd.Target.IsHeroCharacterCard)
            {
                IEnumerator coroutine;
                if (dd.DidDealDamage)
                {
                    CannotUsePowersStatusEffect CannotUsePowersTargetEffect = new CannotUsePowersStatusEffect();

                    // The effect goes to the damaged card's owner, not the player who was deciding.
                    CannotUsePowersTargetEffect.TurnTakerCriteria.IsSpecificTurnTaker = dd.Target.Owner;
                    CannotUsePowersTargetEffect.UntilStartOfNextTurn(TurnTaker);

                    coroutine = this.AddStatusEffect(CannotUsePowersTargetEffect, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                    }
                }

                // Counted when targets are chosen; a minimum of 0 lets no targets be picked, so
                // with no guns in play nothing is hit.
                Func<int> numberOfGuns = () => this.FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && c.IsGun, false).Count();
                coroutine = this.SelectTargetsAndDealDamage(base.CharacterCard, (Card card) => new int?(2), DamageType.Fire, numberOfGuns, false, new int?(0), false, false, false, null, null, null, null, null, false, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }

                // Blocks the power phase itself as well, in addition to the power ban above if it was
                // added, both lasting until this villain's next turn starts.
                PreventPhaseActionStatusEffect preventPowerPhaseEffect = new PreventPhaseActionStatusEffect();
                preventPowerPhaseEffect.ToTurnPhaseCriteria.Phase = new Phase?(Phase.UsePower);
                preventPowerPhaseEffect.ToTurnPhaseCriteria.TurnTaker = dd.Target.Owner;
                preventPowerPhaseEffect.UntilStartOfNextTurn(TurnTaker);

                coroutine = this.AddStatusEffect(preventPowerPhaseEffect, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }
    }
}
