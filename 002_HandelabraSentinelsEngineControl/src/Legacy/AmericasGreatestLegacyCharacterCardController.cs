/*
 * Drives a hero character card's power and its three incapacitated abilities by chaining engine
 * coroutines. Each step builds an IEnumerator from a base-class helper and then either yields it
 * to Unity's scheduler or exhausts it synchronously, depending on UseUnityCoroutines, so the next
 * step runs only after the previous one finishes. Player choices come back through stored-result
 * lists that are read after the selection coroutine completes. The power heals a chosen hero
 * character card and then lets that card's hero use a power. For a hero with several character
 * cards, that power must not come from one of its other character cards.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
    public class AmericasGreatestLegacyCharacterCardController : HeroCharacterCardController
    {
        public AmericasGreatestLegacyCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// index picks which of the three abilities runs; any other index matches no case and the
        /// method only yields once.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Choose a hero. That hero may use a power.
                        var usePowerE = this.SelectHeroToUsePower(this.HeroTurnTakerController);
                        // In Unity mode the engine's coroutine is yielded so this method resumes
                        // when it ends; otherwise ExhaustCoroutine runs it to completion here and
                        // a null is yielded.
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
                        // Discard the top card of a deck.
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        // The choice is written into storedResults rather than returned, so it can
                        // only be read after this coroutine has finished.
                        var select = SelectTurnTaker(this.HeroTurnTakerController, SelectionType.TurnTaker, storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(select);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(select);
                            yield return null;
                        }

                        // Only completed decisions count; if none was completed, chosenTT is null
                        // and nothing is discarded.
                        var chosenTT = (from d in storedResults where d.Completed select d.SelectedTurnTaker).FirstOrDefault();
                        if (chosenTT != null)
                        {
                            var ttc = this.GameController.FindTurnTakerController(chosenTT);
                            var discard = DiscardTopCard(ttc.TurnTaker.Deck, null, TurnTaker);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(discard);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(discard);
                                yield return null;
                            }
                        }
                    }
                    break;
            }
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Choose a hero character card. Restore 1 HP to that target.
            List<SelectCardDecision> selectAHero = new List<SelectCardDecision>();
            // Only hero character cards that are in play and not incapacitated can be chosen; the
            // pick lands in selectAHero.
            var selectE = base.SelectCard(this.DecisionMaker, SelectionType.GainHPAndUsePower, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && c.IsInPlay && !c.IsIncapacitated, "hero"), selectAHero, false, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectE);
                yield return null;
            }

            Card toChooseCard = base.GetSelectedCard(selectAHero);
            // If nothing was selected, neither the heal nor the follow-up power happens.
            if (toChooseCard != null)
            {
                var healE = GainHP(toChooseCard, 1);

                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(healE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(healE);
                    yield return null;
                }

                CardController toChoose = FindCardController(toChooseCard);
                // The hero comes from the chosen card's controller, so the follow-up power belongs
                // to the healed hero, not necessarily to this card's player.
                HeroTurnTakerController hero = toChoose.HeroTurnTakerControllerWithoutReplacements;
                // Starts true, so the flag stays set when the chosen card has no hero controller.
                bool overrideAttemptResults = true;
                if (hero != null)
                {
                    // True when this card source has no PowerSource or the hero's identifier
                    // equals the one checked, otherwise false; it becomes SelectAndUsePower's last
                    // argument.
                    overrideAttemptResults = GetCardSource().PowerSource == null // No Power
                        || hero.TurnTaker.Identifier == "Guise"; // Unless the hero is Guise.
                }
                // Example: if the hero has character cards A, B and C and A was chosen, powers of
                // B's or C's controller are excluded while A's and other cards' powers remain;
                // with one character card, or a null hero, every power passes.
                var usePowerE = this.SelectAndUsePower(hero, true, (Power p) => hero == null || !hero.HasMultipleCharacterCards || !hero.CharacterCards.Where((Card c) => c != toChooseCard).Any((Card c) => p.CardController == this.FindCardController(c)), null, false, false, overrideAttemptResults);

                if (UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(usePowerE);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(usePowerE);
                    yield return null;
                }
            }
        }
    }


}
