/*
 * Defines a hero character card's power and three incapacitated abilities, each running one engine
 * coroutine either through Unity or synchronously. The first two abilities delegate hero selection
 * to base-class helpers. The third adds a temporary damage bonus status effect. The power lets the
 * player pick a target that this card damages.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    public class YoungLegacyCharacterCardController : HeroCharacterCardController
    {
        public YoungLegacyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Indexes other than 0, 1 and 2 fall through the switch, and the method ends with no
        /// effect.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Choose a hero. That hero may use a power.
                        var usePowerE = this.SelectHeroToUsePower(this.HeroTurnTakerController);
                        // Unity mode yields the engine's coroutine; otherwise it is exhausted
                        // synchronously and a null is yielded, so either way the case ends only
                        // after the chosen hero's power step completes.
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
                        //Until the start of your next turn, hero characters deal 1 additional damage.
                        var effect = new IncreaseDamageStatusEffect(1);
                        // Only hero character cards qualify as sources, so other hero targets get
                        // no bonus.
                        effect.SourceCriteria.IsHeroCharacterCard = true;
                        // Expiry is keyed to this card's TurnTaker, so the bonus lasts through
                        // other players' turns until this player's next turn begins.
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
            // {LegacyCharacter} deals 1 target 3 energy damage.
            var dealDamage = SelectTargetAndDealDamage(this.Card, 3, DamageType.Energy);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
                yield return null;
            }
            yield break;
        }
    }
}
