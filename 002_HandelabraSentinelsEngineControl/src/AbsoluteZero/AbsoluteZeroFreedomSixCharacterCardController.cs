/*
 * Defines the power and three incapacitated abilities of one Absolute Zero hero card variant. The
 * power lets the card deal 2 fire damage to a chosen non-hero target. The abilities either give a
 * card draw to a hero, make one chosen target damage itself, or add two status effects that last
 * until this hero's next turn starts. Each engine helper is yielded through StartCoroutine under
 * Unity or drained with ExhaustCoroutine. This keeps later steps from reading results before they
 * exist.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class AbsoluteZeroFreedomSixCharacterCardController : HeroCharacterCardController
    {
        public AbsoluteZeroFreedomSixCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) 
        {

        }

        /// <summary>
        /// Only indexes 0 to 2 do anything; any other value reaches yield break.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {

                case 0:
                    {
                        // A chosen hero draws a card.
                        IEnumerator drawCardE = SelectHeroToDrawCard(HeroTurnTakerController, false, true);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(drawCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(drawCardE);
                            yield return null;
                        }

                        break;
                    }
                case 1:
                    {
                        // The candidates are every target currently in play, whether hero or not.
                        IEnumerable<Card> targetsInPlay = GameController.FindCardsWhere((Card c) => c.IsInPlay && c.IsTarget, true);
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                        // The choice is written into storedResults, which is read only after this
                        // coroutine completes.
                        IEnumerator selectE = SelectCard(HeroTurnTakerController, SelectionType.SelectTarget, targetsInPlay, storedResults, false, false, false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectE);
                            yield return null;
                        }

                        // FirstOrDefault gives null if no decision was stored, and the null check
                        // then skips the damage.
                        Card selected = storedResults.Select((d) => d.SelectedCard).FirstOrDefault();
                        if (selected != null)
                        {
                            // The selected target is both source and target, so it deals itself 1
                            // cold damage.
                            IEnumerator damageE = DealDamage(selected, selected, 1, DamageType.Cold);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(damageE);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(damageE);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        // Stops environment cards from being played until the start of this hero's
                        // next turn.
                        CannotPlayCardsStatusEffect status = new CannotPlayCardsStatusEffect() { TurnTakerCriteria = { IsEnvironment = true } };
                        status.UntilStartOfNextTurn(TurnTaker);
                        IEnumerator applyE = AddStatusEffect(status, true);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(applyE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(applyE);
                            yield return null;
                        }

                        // A second status effect with the same duration, added only after the
                        // first one has been applied.
                        PreventPhaseActionStatusEffect effect = new PreventPhaseActionStatusEffect();
                        effect.UntilStartOfNextTurn(TurnTaker);
                        applyE = AddStatusEffect(effect, true);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(applyE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(applyE);
                            yield return null;
                        }

                        break;
                    }

            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The predicate excludes hero cards, so only non-hero targets can receive the 2 fire
            // damage.
            IEnumerator dealDamageE = SelectTargetAndDealDamage(Card, 2, DamageType.Fire, false, false, (Card c) => !c.IsHero);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamageE);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamageE);
                yield return null;
            }

            yield return null;

        }

    }
}
