/*
 * Implements a hero character card variant with one power and three incapacitated abilities chosen
 * by index. The power has this card deal fire damage to all non-hero targets and to itself. It
 * then destroys one of its owner's ongoing cards and moves the top two cards of both deck and
 * trash out of the game. Every step builds an engine coroutine and either yields it through
 * StartCoroutine under Unity or exhausts it synchronously, so steps complete in the order written.
 * Abilities 1 and 2 end by sending a message and moving this character card out of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class RaSettingSunCharacterCardController : HeroCharacterCardController
    {
        public RaSettingSunCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Indices 0, 1 and 2 select the three abilities; any other index matches no case and
        /// yields nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        List<Function> functionList = new List<Function>();

                        // The bool given with each option is true when at least one hero turn
                        // taker can draw cards (here) or play cards (next line).
                        functionList.Add(new Function(this.DecisionMaker, "One player may draw a card", SelectionType.DrawCard, () => SelectHeroToDrawCard(this.DecisionMaker, false, true, false, null, null, null), new bool?(this.FindTurnTakersWhere((TurnTaker tt) => tt.IsHero && base.CanDrawCards(this.FindHeroTurnTakerController(tt.ToHero()))).Count() > 0)));
                        functionList.Add(new Function(this.DecisionMaker, "One player may play a card", SelectionType.PlayCard, () => SelectHeroToPlayCard(this.DecisionMaker, false, true, false, null, null, null, false, true), new bool?(this.FindTurnTakersWhere((TurnTaker tt) => tt.IsHero && base.CanPlayCards(this.FindHeroTurnTakerController(tt.ToHero()))).Count() > 0)));

                        // The string is the text used when neither option is available.
                        IEnumerator coroutine = this.SelectAndPerformFunction(this.DecisionMaker, functionList, false, null, null, "There are no heroes who can play or draw cards.", null);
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
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();

                        // Only hero character cards that are neither incapacitated nor out of the
                        // game can be chosen; the chosen card becomes the damage source below.
                        IEnumerator coroutine = this.SelectCard(this.DecisionMaker, SelectionType.HeroToDealDamage, new LinqCardCriteria((Card c) => c.IsHeroCharacterCard && !c.IsIncapacitatedOrOutOfGame, "hero", false, false, null, null), storedResults, false, null);

                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        SelectCardDecision decision = storedResults.FirstOrDefault();

                        // With no selection, the ability ends here: no damage is dealt and this
                        // character card is not removed.
                        if (decision != null && decision.SelectedCard != null)
                        {
                            // The selected hero character card picks a target and deals it 10 fire
                            // damage.
                            coroutine = this.SelectTargetAndDealDamage(decision.SelectedCard, 10, DamageType.Fire, false, true, null, null, null, false, false, null, null, false, null, null);

                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }

                            coroutine = this.SendMessage(this.CharacterCard.Title + " is removed from the game.", Priority.Medium, null, true);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(coroutine);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(coroutine);
                                yield return null;
                            }

                            // Removal follows the damage and happens only on this branch, so it
                            // depends on a hero having been selected.
                            coroutine = this.MoveCard(this.CharacterCard, base.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);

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

                case 2:
                    {
                        // Destroys non-hero targets whose HitPoints is 4 or less; a null HitPoints
                        // fails the check, so such cards are not selected. Example: a target at 4
                        // HP is destroyed, one at 5 HP survives.
                        IEnumerator coroutine = this.DestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget && c.HitPoints != null && c.HitPoints <= 4, "non-hero targets with 4 or fewer HP", false, false, null, null), false, null, null, null);

                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        // Unlike ability 1, this removal happens whether or not any card was
                        // destroyed.
                        coroutine = this.SendMessage(this.CharacterCard.Title + " is removed from the game.", Priority.Medium, null, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        coroutine = this.MoveCard(this.CharacterCard, base.TurnTaker.OutOfGame, false, false, false, true, false, null, null, null, false, false, false);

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
            }
        }

        /// <summary>
        /// The index is not read; the power always performs the same four steps in order.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            // Every non-hero target takes 2 fire damage from this card.
            IEnumerator coroutine = this.DealDamage(this.Card, (Card c) => !c.IsHero && c.IsTarget, 2, DamageType.Fire, true, false, null, null, null, false, null, null, false);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Only after that does this card take 2 fire damage itself.
            coroutine = this.DealDamage(this.Card, this.Card, 2, DamageType.Fire, true, false, false, null, null, null);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // Destroys one ongoing card owned by this turn taker, chosen through DecisionMaker.
            coroutine = this.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing && c.Owner == base.TurnTaker, "ongoing", true, false, null, null), false, null);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            // The top two cards of the deck and the top two of the trash are gathered first, then
            // moved out of the game together in one MoveCards call.
            List<Card> cards = new List<Card>();
            cards.AddRange(base.TurnTaker.Deck.GetTopCards(2));
            cards.AddRange(base.TurnTaker.Trash.GetTopCards(2));

            coroutine = this.MoveCards(cards, base.TurnTaker.OutOfGame, false, false, true, null, null, true, false);

            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield return null;
            yield break;
        }
    }
}
