/*
 * Defines a hero character card whose power takes one token from the Unlucky pool and then adds a
 * single-use reduction of 2 to the next damage dealt to a hero target. Its three incapacitated
 * abilities let a player draw a card, let a player use a power, or reveal the top card of a chosen
 * deck and then discard it or put it back. The constructor shows the pool on the card. Each effect
 * is a coroutine passed through the same UseUnityCoroutines branch, so the steps run in the order
 * written.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.Setback
{
    public class DarkWatchSetbackCharacterCardController : HeroCharacterCardController
    {
        /// <summary>
        /// The pool is looked up on this card by its identifier, the same lookup that UsePower
        /// repeats.
        /// </summary>
        public DarkWatchSetbackCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Show the unlucky pool
            this.SpecialStringMaker.ShowTokenPool(base.Card.FindTokenPool(TokenPool.UnluckyPoolIdentifier));
        }


        /// <summary>
        /// The result of the removal is neither stored nor checked, so the damage reduction is
        /// added whatever the pool held.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Remove 1 token from the Unlucky Pool
            IEnumerator coroutine = RemoveTokensFromPool(Card.FindTokenPool(TokenPool.UnluckyPoolIdentifier), 1);
            // When UseUnityCoroutines is set, the removal is started through GameController and
            // yielded. Otherwise ExhaustCoroutine drives it and a null is yielded, so this
            // iterator still yields once for the step.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The next time a hero target would be dealt damage, reduce the damage dealt by 2.
            ReduceDamageStatusEffect statusEffect = new ReduceDamageStatusEffect(2);
            // Both IsHero and IsTarget are required, so only hero targets match. NumberOfUses = 1
            // makes the reduction apply to a single damage event.
            statusEffect.TargetCriteria.IsHero = true;
            statusEffect.TargetCriteria.IsTarget = true;
            statusEffect.NumberOfUses = 1;
            coroutine = this.AddStatusEffect(statusEffect, true);
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(coroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
        }

        /// <summary>
        /// Index 0, 1 and 2 map to the three abilities. Any other index matches no case, so the
        /// method ends without yielding anything.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                // The coroutine variable declared here is reused by the later cases, because all
                // switch sections share one scope.
                case 0:
                    // One player may draw a card.
                    IEnumerator coroutine = base.SelectHeroToDrawCard(DecisionMaker, false, true);
                    if (this.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 1:
                    // One player may use a power.
                    coroutine = base.SelectHeroToUsePower(DecisionMaker, false, true);
                    if (this.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    break;
                case 2:
                    // Reveal the top card of a deck, then discard it or put it back on that deck.
                    List<SelectLocationDecision> storedResults = new List<SelectLocationDecision>();
                    coroutine = base.SelectADeck(this.DecisionMaker, SelectionType.MoveCard, (Location l) => true, storedResults, false);
                    if (this.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                    // If no deck was selected, nothing is revealed and the case ends.
                    if (base.DidSelectDeck(storedResults))
                    {
                        Location deck = base.GetSelectedLocation(storedResults);
                        coroutine = base.RevealCard_DiscardItOrPutItOnDeck(this.DecisionMaker, deck, true, false);
                        if (this.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                    }
                    break;
            }
        }
    }
}
