/*
 * Gives the base Absolute Zero hero card its power and its three incapacitated abilities, each
 * written as an engine coroutine. Every step builds an IEnumerator from a CardController helper.
 * When UseUnityCoroutines is set, the step yields it through GameController.StartCoroutine;
 * otherwise it runs it to completion with ExhaustCoroutine and yields null. Either way a step
 * finishes before the next one is built. The power picks a damage type first and reads that choice
 * back from a results list before dealing damage.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class AbsoluteZeroCharacterCardController : HeroCharacterCardController
    {
        public AbsoluteZeroCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) 
        {

        }

        /// <summary>
        /// The index selects which ability runs. Only 0, 1 and 2 are handled, and any other index
        /// falls through to yield break without doing anything.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Lets the player choose a hero, who then uses a power.
                        IEnumerator selectHeroE = SelectHeroToUsePower(HeroTurnTakerController, false, true, false, null, null, true, true);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectHeroE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectHeroE);
                            yield return null;
                        }

                        break;
                    }
                case 1:
                    {
                        // Picks a hero and increases that hero's next damage dealt, with 2 and 1
                        // passed as the helper's numeric arguments.
                        IEnumerator e = SelectHeroAndIncreaseNextDamageDealt(HeroTurnTakerController, 2, 1, null);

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
                        // Only targets with exactly 1 HP qualify, so a target at 2 HP is not
                        // offered.
                        IEnumerator destroy = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((c) => c.IsTarget && c.HitPoints == 1, "targets with 1 HP", false), false);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(destroy);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(destroy);
                            yield return null;
                        }

                        break;
                    }
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //select damage type

            List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
            // The selection coroutine fills storedResults, so the list can only be read after that
            // coroutine has finished below.
            IEnumerator selectType = SelectDamageType(HeroTurnTakerController, storedResults, new DamageType[]
            {
                DamageType.Fire,
                DamageType.Cold
            }
            );
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectType);
            }
            else
            {
                GameController.ExhaustCoroutine(selectType);
                yield return null;
            }


            // Takes the type from the first completed decision, which can only be Fire or Cold
            // because those are the only two offered.
            DamageType damageType = storedResults.First((SelectDamageTypeDecision d) => d.Completed).SelectedDamageType.Value;

            // The character deals 1 damage of the chosen type to itself. For example, choosing
            // Cold gives 1 cold damage to this card.
            IEnumerator dealDamageE = DealDamage(Card, Card, 1, damageType);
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
