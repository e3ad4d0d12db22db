/*
 * Supplies a hero character card's power and three incapacitated abilities, each running one
 * engine coroutine either through Unity or synchronously before continuing. Two abilities delegate
 * to base-class hero selectors. The third ability and the power each build a damage status effect
 * and set which sources it affects. Each effect expires at the start of this turn taker's next
 * turn and is registered through AddStatusEffect.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    public class LegacyCharacterCardController : HeroCharacterCardController
    {
        public LegacyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// An index outside 0 to 2 matches no case, so the method ends without any effect.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Choose a hero. That hero may use a power. 
                        var usePowerE = this.SelectHeroToUsePower(this.HeroTurnTakerController);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(usePowerE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(usePowerE);
                            yield return null;
                        }
                    }
                    break;

                case 1:
                    {
                        // Choose a hero. That hero may draw a card.
                        var drawCardE = this.SelectHeroToDrawCard(this.HeroTurnTakerController, false, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(drawCardE);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(drawCardE);
                            yield return null;
                        }
                    }
                    break;

                case 2:
                {
                    //Until the start of your next turn, environment targets deal 2 fewer damage.
                    var effect = new ReduceDamageStatusEffect(2);
                    effect.SourceCriteria.IsEnvironment = true;
                    // Expiry is tied to this card's TurnTaker, so the reduction stays active
                    // through other players' turns until this player's next turn starts.
                    effect.UntilStartOfNextTurn(this.TurnTaker);
                    var applyE = AddStatusEffect(effect, true);
                    if (this.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(applyE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(applyE);
                        yield return null;
                    }
                }
                break;
            }

            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Until the start of your next turn, hero targets deal 1 additional damage.
            var effect = new IncreaseDamageStatusEffect(1);
            // Both flags are set, so a source must be a hero and a target to get the bonus; for
            // example, a hero target dealing 2 would deal 3 until this player's next turn begins.
            effect.SourceCriteria.IsHero = true;
            effect.SourceCriteria.IsTarget = true;
            effect.UntilStartOfNextTurn(this.TurnTaker);
            var applyE = AddStatusEffect(effect, true);
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyE);
                yield return null;
            }

            yield return null;
        }

        private ITrigger ReduceTrigger { get; set; }
    }


}
