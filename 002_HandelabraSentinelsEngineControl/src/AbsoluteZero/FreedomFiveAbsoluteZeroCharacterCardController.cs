/*
 * Supplies another Absolute Zero hero card variant with a self-damaging power and three
 * incapacitated abilities. The power deals 2 fire damage from the card to itself and keeps the
 * resulting DealDamageAction objects in a list. That list decides whether a search for an ongoing
 * card follows. The abilities destroy an environment card, make every target hurt itself, or boost
 * damage between targets until this hero's next turn begins. Each helper coroutine is either
 * yielded through StartCoroutine or exhausted synchronously, which keeps the steps in order.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class FreedomFiveAbsoluteZeroCharacterCardController : HeroCharacterCardController
    {
        public FreedomFiveAbsoluteZeroCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Indexes outside 0 to 2 reach yield break without effect.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Offers only environment cards that are in play, and DecisionMaker makes
                        // the choice.
                        IEnumerator e = SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c) => c.IsEnvironment && c.IsInPlay, "environment"), false);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // Every target in play deals 1 cold damage to itself.
                        IEnumerator e = DealDamageToSelf(c => c.IsInPlay && c.IsTarget, 1, DamageType.Cold);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }

                        break;
                    }
                case 2:
                    {
                        // Raises damage dealt by any target by 1.
                        IncreaseDamageStatusEffect effect = new IncreaseDamageStatusEffect(1);
                        effect.UntilStartOfNextTurn(TurnTaker);
                        effect.SourceCriteria.IsTarget = true;
                        IEnumerator e = AddStatusEffect(effect);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }

                        // Raises damage dealt to any target by 1. Together with the effect above,
                        // damage from one target to another gains 2 in total, so 3 becomes 5.
                        IncreaseDamageStatusEffect increaseDamageTakenEffect = new IncreaseDamageStatusEffect(1);
                        increaseDamageTakenEffect.UntilStartOfNextTurn(TurnTaker);
                        increaseDamageTakenEffect.TargetCriteria.IsTarget = true;
                        e = AddStatusEffect(increaseDamageTakenEffect);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(e);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        break;
                    }

            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<DealDamageAction> storedDamage = new List<DealDamageAction>();
            // storedDamage collects the actions so the outcome can be checked after the damage
            // resolves.
            IEnumerator e = DealDamage(Card, Card, 2, DamageType.Fire, storedResults: storedDamage);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }

            // The search happens only if the stored results show the character card was dealt
            // damage. If none was dealt, the power ends here.
            if (DidDealDamage(storedDamage, CharacterCard))
            {
                // Searches for a card matching the ongoing criteria, with 1 and 1 passed as the
                // count arguments.
                e = SearchForCards(DecisionMaker, true, false, 1, 1, new LinqCardCriteria((c) => c.IsOngoing, "ongoing"));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(e);
                }
                else
                {
                    GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
        }
    }
}
