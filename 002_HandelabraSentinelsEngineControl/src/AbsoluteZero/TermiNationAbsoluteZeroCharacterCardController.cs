/*
 * Provides a further Absolute Zero hero card variant whose power makes the card both deal and take
 * more damage for a while. It also has three incapacitated abilities. These let a hero play a
 * card, destroy an ongoing card, or reduce all non-cold damage until the start of this hero's next
 * turn. The power adds two separate status effects in order, each lasting until the end of this
 * hero's next turn. Each engine helper is yielded through StartCoroutine or run to completion with
 * ExhaustCoroutine, depending on UseUnityCoroutines.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.AbsoluteZero
{
    public class TermiNationAbsoluteZeroCharacterCardController : HeroCharacterCardController
    {
        public TermiNationAbsoluteZeroCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Only indexes 0, 1 and 2 act; any other value ends at yield break.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {

                case 0:
                    {
                        // A chosen hero plays a card.
                        IEnumerator playCardE = SelectHeroToPlayCard(HeroTurnTakerController, false, true, false, null, null, null, false, true);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(playCardE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(playCardE);
                            yield return null;
                        }

                        break;
                    }
                case 1:
                    {
                        // The criteria check only IsOngoing, so any ongoing card qualifies no
                        // matter who owns it.
                        IEnumerator destroyE = SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((c) => c.IsOngoing, "ongoing"), false);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(destroyE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(destroyE);
                            yield return null;
                        }

                        break;
                    }
                case 2:
                    {
                        ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(1);
                        reduceDamageStatusEffect.UntilStartOfNextTurn(TurnTaker);
                        // invertTypes makes the effect apply to every damage type except the ones
                        // added, so only cold damage is left unreduced. For example, 3 fire
                        // becomes 2 while 3 cold stays 3.
                        reduceDamageStatusEffect.DamageTypeCriteria.invertTypes = true;
                        reduceDamageStatusEffect.DamageTypeCriteria.AddType(DamageType.Cold);

                        IEnumerator reduceE = AddStatusEffect(reduceDamageStatusEffect);

                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(reduceE);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(reduceE);
                            yield return null;
                        }

                        break;
                    }
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Damage dealt to this card is increased by 2.
            IncreaseDamageStatusEffect effect = new IncreaseDamageStatusEffect(2);
            effect.TargetCriteria.IsSpecificCard = Card;
            effect.UntilEndOfNextTurn(TurnTaker);
            IEnumerator inceaseToEffectE = AddStatusEffect(effect);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(inceaseToEffectE);
            }
            else
            {
                GameController.ExhaustCoroutine(inceaseToEffectE);
                yield return null;
            }

            IncreaseDamageStatusEffect increaseDamageStatusEffect = new IncreaseDamageStatusEffect(2);
            // Damage dealt by this card is increased by 2. Damage this card deals to itself meets
            // both criteria, so 1 would become 5.
            increaseDamageStatusEffect.SourceCriteria.IsSpecificCard = Card;
            increaseDamageStatusEffect.UntilEndOfNextTurn(TurnTaker);
            IEnumerator inceaseFromEffectE = AddStatusEffect(increaseDamageStatusEffect);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(inceaseFromEffectE);
            }
            else
            {
                GameController.ExhaustCoroutine(inceaseFromEffectE);
                yield return null;
            }

            yield return null;
        }
    }
}
