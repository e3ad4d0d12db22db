/*
 * Character card with one power and three incapacitated abilities. The power plays the bottom card
 * of this hero's deck, or shows a message when the deck is empty, and then lets the hero activate
 * one "accompany" ability. The incapacitated abilities are chosen by index: a hero draws, an
 * environment card is destroyed, or a one-use damage redirect is set up. The constructor adds a
 * display counting cards in play that have an activatable accompany ability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;


namespace Handelabra.Sentinels.Engine.Controller.TheArgentAdept
{
    public class PrimeWardensArgentAdeptCharacterCardController : HeroCharacterCardController
    {
        /// <summary>
        /// Shared by the constructor's display and the power's ability selection. Changing it
        /// changes both, and it must match the ability text on the song cards.
        /// </summary>
        public const string ACCOMPANY_TEXT = "accompany";

        public PrimeWardensArgentAdeptCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Counts cards in play whose number of activatable "accompany" abilities is above
            // zero.
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(c => c.GetNumberOfActivatableAbilities(ACCOMPANY_TEXT) > 0, "activatable"));
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Play the bottom card of your deck
            IEnumerator coroutine;
            // With an empty deck there is no bottom card to play, so a high-priority message is
            // sent instead. The power then continues to the accompany step either way.
            if(TurnTaker.Deck.HasCards)
            {
                coroutine = PlayCard(TurnTaker.Deck.BottomCard, true, null, false, null, false, null);
            }
            else
            {
                coroutine = SendMessage("There are no cards in " + TurnTaker.Name + "'s deck to play.", Priority.High, null, true);
            }
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Select one of your "accompany" abilities to use
            coroutine = SelectAndActivateAbility(this.HeroTurnTakerController, ACCOMPANY_TEXT, null, null, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            yield break;
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // Indices 0, 1 and 2 map to the three abilities. Any other index matches no case and
            // the method ends without doing anything.
            switch (index)
            {
                case 0:
                    {
                        // 1: One hero may draw a card
                        IEnumerator coroutine = SelectHeroToDrawCard(this.DecisionMaker);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        // 2: Destroy an Environment card
                        IEnumerator coroutine = SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria(c => c.IsEnvironment, "environment"));
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // 3: Redirect the next damage that would be dealt to a hero target to another target
                        RedirectDamageStatusEffect redirectDamage = new RedirectDamageStatusEffect();
                        // The effect watches damage to hero targets, can send it to any target,
                        // and is used up after one redirect.
                        redirectDamage.TargetCriteria.IsHero = true;
                        redirectDamage.TargetCriteria.IsTarget = true;
                        redirectDamage.RedirectableTargets.IsTarget = true;
                        redirectDamage.NumberOfUses = 1;
                        // The effect is added only when no status effect in the game has this card
                        // as its source. Using the ability again while an earlier redirect is
                        // still pending adds nothing, so at most one such redirect from this card
                        // exists at a time.
                        if (!this.GameController.StatusEffectControllers.Any(sec => sec.StatusEffect.CardSource == this.Card)) // If one of these does not exist on the game already
                        {
                            IEnumerator coroutine = AddStatusEffect(redirectDamage, true);
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }
                        }

                        break;
                    }
            }
        }
    }
}
