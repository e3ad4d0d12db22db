/*
 * The hero's power activates one perform ability on any card in play, and a display counts the
 * cards that have one. Three incapacitated abilities are chosen by index. Index 0 gives a hero
 * character 1 HP, index 1 lets a hero use a power, and index 2 makes hero targets deal 1 more
 * damage of a chosen type until this player's next turn starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class TheArgentAdeptCharacterCardController : HeroCharacterCardController
    {
        public TheArgentAdeptCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Counts the cards in play that have at least one activatable perform ability, so the
            // player can see whether the power has anything to work on.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.GetNumberOfActivatableAbilities(PERFORM_TEXT) > 0, "activatable", true, false, null, null), null, null);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Null criteria accept any card. The instruments, by contrast, restrict the kind of
            // card.
            IEnumerator coroutine = this.SelectAndActivateAbility(base.HeroTurnTakerController, PERFORM_TEXT, null, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Only hero character cards qualify, and the chosen one gains 1 HP.
                        IEnumerator coroutine = this.SelectAndGainHP(base.HeroTurnTakerController, 1, false, (Card c) => c.IsHeroCharacterCard, 1, null, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        yield break;
                    }
                case 1:
                    {
                        // A hero is selected through this player's controller to use a power.
                        IEnumerator coroutine = this.SelectHeroToUsePower(base.HeroTurnTakerController, false, true, false, null, null, true, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        yield break;
                    }
                case 2:
                    {
                        // Holds the chosen damage type. The list may be empty or hold no type, and
                        // in both cases no effect is added.
                        List<SelectDamageTypeDecision> storedResults = new List<SelectDamageTypeDecision>();
                        IEnumerator coroutine = this.SelectDamageType(base.HeroTurnTakerController, storedResults, null, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        if (storedResults.Count<SelectDamageTypeDecision>() > 0)
                        {
                            DamageType? selectedDamageType = storedResults.First<SelectDamageTypeDecision>().SelectedDamageType;
                            // A selection without a type adds nothing, so Value is read only after
                            // this check.
                            if (selectedDamageType != null)
                            {
                                DamageType damageType = storedResults.First<SelectDamageTypeDecision>().SelectedDamageType.Value;
                                // For example, with fire chosen, a hero target dealing 2 fire
                                // damage deals 3 until the effect expires. Damage of other types
                                // is unchanged.
                                IncreaseDamageStatusEffect statusEffect = new IncreaseDamageStatusEffect(1);
                                // Both flags restrict the source, so only hero cards that are also
                                // targets get the increase.
                                statusEffect.SourceCriteria.IsHero = new bool?(true);
                                statusEffect.SourceCriteria.IsTarget = new bool?(true);
                                statusEffect.DamageTypeCriteria.AddType(damageType);
                                // The effect expires at the start of this card owner's next turn.
                                statusEffect.UntilStartOfNextTurn(base.TurnTaker);
                                coroutine = base.AddStatusEffect(statusEffect, true);
                                if (base.UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(coroutine);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(coroutine);
                                    yield return null;
                                }
                            }
                        }
                        yield break;
                    }
                // Indexes other than 0, 1 and 2 do nothing.
                default:
                    yield break;
            }
        }

        /// <summary>
        /// This must stay equal to the key that SongCardController dispatches on. Otherwise the
        /// power asks for a key that songs never run.
        /// </summary>
        public const string PERFORM_TEXT = "perform";

        public const string ACCOMPANY_TEXT = "accompany";
    }
}
