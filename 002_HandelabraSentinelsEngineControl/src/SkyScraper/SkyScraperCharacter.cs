/*
 * Three hero character card controllers, for the normal, huge and tiny forms, each with its own
 * power, three incapacitated abilities and the same removal override. The forms replace one
 * another through SwitchCards. The huge and tiny powers can switch to the card found as
 * "SkyScraperNormalCharacter", and incapacitated ability 2 in every form switches to another card
 * whose SharedIdentifier contains "Extremist". Cards that share one SharedIdentifier are treated
 * as one set, and the removal override flips all of them. Every engine step is a coroutine,
 * yielded through StartCoroutine under Unity or otherwise run with ExhaustCoroutine and followed
 * by a single null yield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    /// <summary>
    /// Controller for the normal form. Its power fetches or plays a link and then plays the bottom
    /// card of its own deck.
    /// </summary>
    public class ExtremistSkyScraperNormalCharacterCardController : HeroCharacterCardController
    {
        public ExtremistSkyScraperNormalCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The power ignores index, so every power index resolves the same way. The player picks
        /// one of two link options, and the card follows with a bottom-of-deck play only if it is
        /// still active.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            List<Function> functions = new List<Function>();
            // Each option's availability flag is computed once, when the list is built. Playing a
            // link is offered only if at least one link is already in this hero's hand.
            functions.Add(new Function(this.DecisionMaker, "Play a link", SelectionType.PlayCard, () => this.SelectAndPlayCardFromHand(this.DecisionMaker, false, null, new LinqCardCriteria((Card c) => c.IsLink, "link", true, false, null, null), false, false, true), this.FindCardsWhere((Card c) => c.IsLink && c.Location == this.HeroTurnTaker.Hand, false).Count() > 0, null));
            // Moving a link back to hand is offered only while this turn taker's trash holds at
            // least one link. With no links in hand or trash, neither option is enabled.
            functions.Add(new Function(this.DecisionMaker, "Move a link from your trash to your hand", SelectionType.MoveCardToHand, () => base.SelectCardFromLocationAndMoveIt(this.DecisionMaker, base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsLink, "link", true, false, null, null), base.HeroTurnTaker.Hand, false, true, false, false, false, null, false, false, null, false, false, null), this.FindCardsWhere((Card c) => c.IsLink && c.Location == base.TurnTaker.Trash, false).Count() > 0, null));
            // The message names this card and is the text given to SelectAndPerformFunction for
            // the case where no option can be chosen.
            IEnumerator coroutine = this.SelectAndPerformFunction(this.DecisionMaker, functions, true, null, null, this.Card.Title + " has no link cards in their hand or trash.", null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // This is checked again after the choice resolves, so the bottom card is played only
            // if this card is still in play with game text.
            if (this.Card.IsInPlayAndHasGameText)
            {
                // The bottom card of this turn taker's own deck is played through the
                // DecisionMaker, with 1 passed as the count argument.
                coroutine = this.PlayBottomCardOfDeck(this.DecisionMaker, base.TurnTakerController, false, 1, false, null, null, null, false, null, false);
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
            yield break;
        }

        /// <summary>
        /// When this card is in play with game text, every card in its SharedIdentifier set is
        /// flipped before the base removal runs. When it is not, one null is yielded and the base
        /// removal is never called for the given cards.
        /// </summary>
        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            if (this.Card.IsInPlayAndHasGameText)
            {
                // The null guard matters: if this card's SharedIdentifier is null, no card
                // matches, nothing is flipped, and the flow goes straight to the base removal.
                // When it is set, this card itself is part of the set.
                IEnumerable<Card> affectedCards = base.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier == this.Card.SharedIdentifier, false);
                foreach (Card card in affectedCards)
                {
                    // Incapacitated cards in the set are skipped; only the others are flipped.
                    if (!card.IsIncapacitated)
                    {
                        IEnumerator flipCoroutine = this.FlipCard(card, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(flipCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(flipCoroutine);
                            yield return null;
                        }
                    }
                }
                // The base removal is called only after every flip has finished, so the set is
                // flipped before the given cards leave the game.
                IEnumerator removeFromGameCoroutine = base.RemoveCardsFromGame(cards);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(removeFromGameCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(removeFromGameCoroutine);
                    yield return null;
                }
            }
            else
            {
                // Inactive branch: a single null yield keeps the coroutine shape, and nothing is
                // flipped or removed.
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Indices 0 to 2 each run one ability. Any other index matches no case and falls through
        /// to the final yield break, doing nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        List<SelectTurnTakerDecision> turnTakerResults = new List<SelectTurnTakerDecision>();
                        // The only choices offered are hero turn takers that are neither
                        // incapacitated nor out of game.
                        IEnumerator moveCoroutine = this.SelectHeroTurnTaker(this.DecisionMaker, SelectionType.MoveCardToHandFromBottomOfDeck, turnTakerResults, false, false, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame, "active player"), null, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(moveCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(moveCoroutine);
                            yield return null;
                        }
                        // The stored decision can be missing or have no selected turn taker. In
                        // either case nothing is moved.
                        SelectTurnTakerDecision selectedTurnTakerDecision = turnTakerResults.FirstOrDefault<SelectTurnTakerDecision>();
                        if (selectedTurnTakerDecision != null && selectedTurnTakerDecision.SelectedTurnTaker != null)
                        {
                            // The card taken is the bottom card of the chosen hero's deck, and it
                            // is moved into that same hero's hand.
                            Card card = selectedTurnTakerDecision.SelectedTurnTaker.Deck.BottomCard;
                            moveCoroutine = this.MoveCard(card, selectedTurnTakerDecision.SelectedTurnTaker.ToHero().Hand, false, false, false, true, true, null, null, null, false, false, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(moveCoroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(moveCoroutine);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // The selection of a hero and the play from that hero's hand are both left
                        // to SelectHeroToPlayCard; this case only forwards its flags.
                        IEnumerator playCoroutine = this.SelectHeroToPlayCard(this.DecisionMaker, false, true, false, null, null, null, true, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(playCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(playCoroutine);
                            yield return null;
                        }
                        break;
                    }
                case 2:
                    {
                        // The candidates are every card whose SharedIdentifier contains
                        // "Extremist". The null check keeps Contains from being called on a card
                        // with no identifier.
                        List<Card> cardsToSelect = this.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier.Contains("Extremist"), false).ToList<Card>();
                        // CharacterCard is taken out of the candidates, so the current character
                        // card is not offered as a switch target.
                        cardsToSelect.Remove(this.CharacterCard);
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                        // The selection uses the SwitchSize selection type, and the result goes
                        // into storedResults to be read back below.
                        IEnumerator selCoroutine = this.SelectCard(this.DecisionMaker, SelectionType.SwitchSize, cardsToSelect, storedResults, false, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(selCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(selCoroutine);
                            yield return null;
                        }
                        SelectCardDecision selectedCardDecision = storedResults.FirstOrDefault<SelectCardDecision>();
                        if (selectedCardDecision != null && selectedCardDecision.SelectedCard != null)
                        {
                            // The swap uses CharacterCardWithoutReplacements, not the
                            // CharacterCard value removed above. It runs only when a card was
                            // actually chosen.
                            selCoroutine = this.SwitchCards(this.CharacterCardWithoutReplacements, selectedCardDecision.SelectedCard, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(selCoroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(selCoroutine);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
            yield break;
        }
    }
    /// <summary>
    /// Controller for the huge form. Its power destroys an environment card, then deals sonic
    /// damage that depends on the result, and may switch back to the normal card.
    /// </summary>
    public class ExtremistSkyScraperHugeCharacterCardController : HeroCharacterCardController
    {
        public ExtremistSkyScraperHugeCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The branch taken depends on the destroy result. If the destroyed card had a recorded
        /// hit-point value, 3 sonic damage goes to one chosen target and the power ends still in
        /// huge form. Otherwise, for example when no environment card was destroyed or the
        /// destroyed card had no hit points, 2 sonic damage goes to every target in play and the
        /// card then tries to switch to the normal card.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            List<DestroyCardAction> storedResults = new List<DestroyCardAction>();
            // storedResults collects the DestroyCardAction so the branch below can read back what
            // was destroyed.
            IEnumerator destroyCoroutine = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment", true, false, null, null), false, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroyCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroyCoroutine);
                yield return null;
            }
            DestroyCardAction destroyedCard = storedResults.FirstOrDefault<DestroyCardAction>();
            // All four conditions must hold: this card is still active, a destroy action exists,
            // it names a card, and it recorded that card's hit points before destruction.
            if (this.Card.IsInPlayAndHasGameText && destroyedCard != null && destroyedCard.CardToDestroy != null && destroyedCard.HitPointsOfCardBeforeItWasDestroyed != null)
            {
                destroyCoroutine = this.SelectTargetAndDealDamage(this.Card, 3, DamageType.Sonic, false, false, null, null, null, false, false, null, null, false, null, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyCoroutine);
                    yield return null;
                }
                // This early exit is why the 3-damage branch never reaches the switch to the
                // normal card further down.
                yield break;
            }
            else
            {
                // The predicate excludes no one: every target in play, including this card and
                // other heroes' targets, takes 2 sonic damage from this card.
                destroyCoroutine = this.DealDamage(this.Card, (Card c) => c.IsInPlay && c.IsTarget, 2, DamageType.Sonic, false, false, null, null, null, false, null, null, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyCoroutine);
                    yield return null;
                }
            }
            // The normal card is looked up by identifier on this turn taker, with the second
            // argument true. The result may be null, and the next check guards against that.
            Card tinyFormCard = base.TurnTaker.FindCard("SkyScraperNormalCharacter", true);
            // The switch needs several conditions: this card is still active, a normal card was
            // found, this card has a SharedIdentifier, and the turn taker is neither incapacitated
            // nor out of game.
            if (this.Card.IsInPlayAndHasGameText && tinyFormCard != null && this.Card.SharedIdentifier != null && !base.TurnTaker.IsIncapacitatedOrOutOfGame)
            {
                // This card itself, not CharacterCardWithoutReplacements, is swapped for the
                // normal card.
                destroyCoroutine = this.SwitchCards(this.Card, tinyFormCard, false);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Same flip-then-remove behavior as the normal form's override: the SharedIdentifier set
        /// is flipped first, and removal is skipped when this card is not in play with game text.
        /// </summary>
        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            if (this.Card.IsInPlayAndHasGameText)
            {
                IEnumerable<Card> affectedCards = base.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier == this.Card.SharedIdentifier, false);
                foreach (Card card in affectedCards)
                {
                    if (!card.IsIncapacitated)
                    {
                        IEnumerator flipCoroutine = this.FlipCard(card, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(flipCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(flipCoroutine);
                            yield return null;
                        }
                    }
                }
                IEnumerator removeFromGameCoroutine = base.RemoveCardsFromGame(cards);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(removeFromGameCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(removeFromGameCoroutine);
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Indices outside 0 to 2 do nothing here either.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Damage from sources matching the criteria below is reduced by 2.
                        ReduceDamageStatusEffect reduceDamageStatusEffect = new ReduceDamageStatusEffect(2);
                        // Only sources that are environment cards are covered by the reduction.
                        reduceDamageStatusEffect.SourceCriteria.IsEnvironment = true;
                        // The effect lasts until the start of this turn taker's next turn.
                        reduceDamageStatusEffect.UntilStartOfNextTurn(base.TurnTaker);
                        IEnumerator takeCoroutine = this.AddStatusEffect(reduceDamageStatusEffect, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(takeCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(takeCoroutine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                        // Only environment cards that are targets and in play can be chosen. If
                        // none exists or nothing is picked, no effect is added.
                        IEnumerator choseCoroutine = this.SelectCard(this.DecisionMaker, SelectionType.RedirectNextDamage, new LinqCardCriteria((Card c) => c.IsEnvironment && c.IsTarget && c.IsInPlay, "environment", false, false, "target", "targets"), storedResults, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(choseCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(choseCoroutine);
                            yield return null;
                        }
                        SelectCardDecision selectedCardDecision = storedResults.FirstOrDefault<SelectCardDecision>();
                        if (selectedCardDecision != null && selectedCardDecision.SelectedCard != null)
                        {
                            RedirectDamageStatusEffect redirectDamageStatusEffect = new RedirectDamageStatusEffect();
                            // The redirect accepts any target as its destination, applies only to
                            // damage whose source is the chosen card, and is used up after one
                            // use.
                            redirectDamageStatusEffect.RedirectableTargets.IsTarget = new bool?(true);
                            redirectDamageStatusEffect.SourceCriteria.IsSpecificCard = selectedCardDecision.SelectedCard;
                            redirectDamageStatusEffect.NumberOfUses = new int?(1);
                            // The new effect is added only if no current status effect has this
                            // card as its CardSource. Any such effect blocks it, including the
                            // reduction from ability 0.
                            if (!this.GameController.StatusEffectControllers.Any((StatusEffectController sec) => sec.StatusEffect.CardSource == this.Card))
                            {
                                choseCoroutine = this.AddStatusEffect(redirectDamageStatusEffect, true);
                                if (base.UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(choseCoroutine);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(choseCoroutine);
                                    yield return null;
                                }
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        // The switch option works exactly as in the normal form: the candidates
                        // exclude CharacterCard, and the swap uses
                        // CharacterCardWithoutReplacements.
                        List<Card> cardsToSelect = this.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier.Contains("Extremist"), false).ToList<Card>();
                        cardsToSelect.Remove(this.CharacterCard);
                        List<SelectCardDecision> storedChoice = new List<SelectCardDecision>();
                        IEnumerator choice = this.SelectCard(this.DecisionMaker, SelectionType.SwitchSize, cardsToSelect, storedChoice, false, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(choice);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(choice);
                            yield return null;
                        }
                        SelectCardDecision selectedCardDecision = storedChoice.FirstOrDefault<SelectCardDecision>();
                        if (selectedCardDecision != null && selectedCardDecision.SelectedCard != null)
                        {
                            choice = this.SwitchCards(this.CharacterCardWithoutReplacements, selectedCardDecision.SelectedCard, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(choice);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(choice);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
            yield break;
        }
    }

    /// <summary>
    /// Controller for the tiny form. Its power deals toxic damage that grows with nearby links,
    /// then either destroys a link or switches to the normal card.
    /// </summary>
    public class ExtremistSkyScraperTinyCharacterCardController : HeroCharacterCardController
    {
        public ExtremistSkyScraperTinyCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Computes the damage amount for the card passed in: 1 plus the number of links in play
        /// with game text in that card's NextToLocation. If the card, its NextToLocation or the
        /// location's Cards is null, the amount is 1. Example: two active links and one inactive
        /// link next to the card give 1 + 2 = 3.
        /// </summary>
        private Func<Card, int?> GetTinySizeDamageAmount = (Card a) =>
        {
            if (a != null && a.NextToLocation != null && a.NextToLocation.Cards != null)
            {
                // A link counts only when it is both IsLink and IsInPlayAndHasGameText. Other
                // cards in the location are ignored.
                int count = a.NextToLocation.Cards.Where(c => c.IsLink && c.IsInPlayAndHasGameText).Count();
                return new int?(1 + count);
            }
            return new int?(1);
        };

        /// <summary>
        /// First, toxic damage is dealt to one chosen target, with the amount computed by
        /// GetTinySizeDamageAmount. Then, if this card and its turn taker are still active, the
        /// player picks between destroying a link and switching to the normal card.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // The function is passed rather than a fixed number, so the amount is computed by
            // SelectTargetAndDealDamage for a card. The fifth argument is true here, where the
            // huge form's call passes false.
            IEnumerator powerCoroutine = this.SelectTargetAndDealDamage(this.Card, GetTinySizeDamageAmount, DamageType.Toxic, false, true, null, null, null, false, false, null, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(powerCoroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(powerCoroutine);
                yield return null;
            }
            // The follow-up choice is skipped when this card has left play or lost its text, or
            // when the turn taker is incapacitated or out of game.
            if (this.Card.IsInPlayAndHasGameText && !base.TurnTaker.IsIncapacitatedOrOutOfGame)
            {
                // The normal card is looked up by identifier. It is captured by the switch
                // option's lambda below and is only used if that option runs.
                Card normal = base.TurnTaker.FindCard("SkyScraperNormalCharacter", true);
                List<Function> functions = new List<Function>();
                // Destroying a link is offered while any link is in play anywhere, not only links
                // next to this card.
                functions.Add(new Function(this.DecisionMaker, "Destroy a link", SelectionType.DestroyCard, () => this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsLink, "link", true, false, null, null), false, null), this.FindCardsWhere((Card c) => c.IsLink && c.IsInPlay, false).Count() > 0, null));
                // The switch option is enabled only when this card has a SharedIdentifier. It
                // swaps this card itself for the normal card.
                functions.Add(new Function(this.DecisionMaker, "Switch to your normal character card", SelectionType.SwitchSize, () => this.SwitchCards(this.Card, normal, false), this.Card.SharedIdentifier != null, null));
                // forced is true exactly when SharedIdentifier is null. This is the same condition
                // that disables the switch option.
                bool forced = this.Card.SharedIdentifier == null;
                List<Card> whatsHappening = new List<Card>();
                whatsHappening.Add(this.Card);
                // !forced is passed as the third argument, so that argument is true only when the
                // switch option exists. The list holding only this card goes in as the final
                // argument.
                powerCoroutine = this.SelectAndPerformFunction(this.DecisionMaker, functions, !forced, null, null, "There are no links in play and no character card to switch to.", whatsHappening);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(powerCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(powerCoroutine);
                    yield return null;
                }
            }
            yield break;
        }

        /// <summary>
        /// Same flip-then-remove behavior as in the other two forms, keyed to this card's
        /// SharedIdentifier.
        /// </summary>
        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            if (this.Card.IsInPlayAndHasGameText)
            {
                IEnumerable<Card> affectedCards = base.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier == this.Card.SharedIdentifier, false);
                foreach (Card card in affectedCards)
                {
                    if (!card.IsIncapacitated)
                    {
                        IEnumerator flipCoroutine = this.FlipCard(card, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(flipCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(flipCoroutine);
                            yield return null;
                        }
                    }
                }
                IEnumerator removeFromGameCoroutine = base.RemoveCardsFromGame(cards);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(removeFromGameCoroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(removeFromGameCoroutine);
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Indices outside 0 to 2 fall through without any effect.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // SelectHeroToMoveCard handles both the hero selection and the card
                        // choice: the card comes from that hero's trash and goes to that hero's
                        // hand.
                        IEnumerator putCoroutine = this.SelectHeroToMoveCard(this.DecisionMaker, (HeroTurnTakerController httc) => httc.TurnTaker.Trash, (HeroTurnTakerController httc) => httc.HeroTurnTaker.Hand, false, false, false, false, false, true, null, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(putCoroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(putCoroutine);
                            yield return null;
                        }
                        break;
                    }
                case 1:
                    {
                        List<SelectCardDecision> storedResult = new List<SelectCardDecision>();
                        // Any target in play can be chosen, whether hero, villain or environment.
                        IEnumerator choseIt = this.SelectCard(this.DecisionMaker, SelectionType.DealDamageSelf, new LinqCardCriteria((Card c) => c.IsTarget && c.IsInPlay, "target", false, false, null, null), storedResult, false, null);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(choseIt);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(choseIt);
                            yield return null;
                        }
                        SelectCardDecision selectedCard = storedResult.FirstOrDefault<SelectCardDecision>();
                        if (selectedCard != null && selectedCard.SelectedCard != null)
                        {
                            Card card = selectedCard.SelectedCard;
                            // The chosen card is both source and target, so it deals 1 toxic
                            // damage to itself.
                            choseIt = this.DealDamage(card, card, 1, DamageType.Toxic, true, false, false, null, null, null);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(choseIt);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(choseIt);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        // Same switch option as in the other forms: every "Extremist"-identified
                        // card except CharacterCard is offered, and the swap uses
                        // CharacterCardWithoutReplacements.
                        List<Card> cardsToSelect = this.FindCardsWhere((Card c) => c.SharedIdentifier != null && c.SharedIdentifier.Contains("Extremist"), false).ToList<Card>();
                        cardsToSelect.Remove(this.CharacterCard);
                        List<SelectCardDecision> storedChoice = new List<SelectCardDecision>();
                        IEnumerator choice = this.SelectCard(this.DecisionMaker, SelectionType.SwitchSize, cardsToSelect, storedChoice, false, false, false);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(choice);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(choice);
                            yield return null;
                        }
                        SelectCardDecision selectedCardDecision = storedChoice.FirstOrDefault<SelectCardDecision>();
                        if (selectedCardDecision != null && selectedCardDecision.SelectedCard != null)
                        {
                            choice = this.SwitchCards(this.CharacterCardWithoutReplacements, selectedCardDecision.SelectedCard, false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(choice);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(choice);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
            yield break;
        }
    }
}
