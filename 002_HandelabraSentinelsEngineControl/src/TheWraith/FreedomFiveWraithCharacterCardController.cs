/*
 * Hero character controller for a Wraith variant. Its power draws a card and then adds a status
 * effect that lasts until the end of this hero's next turn. While the effect lasts, drawing one of
 * this hero's cards lets the hero discard so that another hero draws. DrawCardResponse carries out
 * that effect and is wired to it by name. When the hero is incapacitated, three abilities are
 * offered by index: one hero draws 2 cards and then discards, the next damage to a chosen target
 * is reduced by 2, or a chosen active hero moves an Equipment card from their deck to their hand.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class FreedomFiveWraithCharacterCardController : HeroCharacterCardController
	{
        public FreedomFiveWraithCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// index picks one of three abilities, 0 to 2. Any other index runs none of them and only
        /// yields the final null.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // The chosen hero and the draw results are stored in lists so that the
                        // discard step can read them after the selection coroutine has run.
                        List<SelectTurnTakerDecision> storedTurnTaker = new List<SelectTurnTakerDecision>();
                        List<DrawCardAction> storedDraws = new List<DrawCardAction>();
                        //select a hero to draw 2 cards
                        IEnumerator coroutine = SelectHeroToDrawCards(DecisionMaker, 2, false, true, null, false, storedTurnTaker, storedDrawResults: storedDraws);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        //get the hero that was chosen, and if they drew at least one card, make them discard a card
                        SelectTurnTakerDecision decision = storedTurnTaker.FirstOrDefault();
                        // If no hero was chosen, the discard step is skipped entirely.
                        if (decision != null && decision.SelectedTurnTaker != null)
                        {
                            // A hero whose draws all failed is not made to discard; the discard
                            // only follows at least one successful draw.
                            if (DidDrawCards(storedDraws))
                            {
                                // The discard is made through the chosen hero's own controller,
                                // with this hero's turn taker passed as the last argument.
                                coroutine = SelectAndDiscardCard(FindHeroTurnTakerController(decision.SelectedTurnTaker.ToHero()), false, null, null, SelectionType.DiscardCard, null, TurnTaker);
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
                        }
                        break;
                    }
                case 1:
                    {
                        //select a target to give damage reduction to 
                        List<SelectCardDecision> storedCard = new List<SelectCardDecision>();
                        // Any target in play may be chosen, villain or hero, and the decision is
                        // recorded in storedCard.
                        var coroutine = SelectCard(DecisionMaker, SelectionType.ReduceDamageTaken, new LinqCardCriteria((Card c) => c.IsInPlay && c.IsTarget, "target", false), storedCard, false);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }
                        //if a target was selected, give them damage reduction
                        SelectCardDecision decision = storedCard.FirstOrDefault();
                        // If nothing was selected, no status effect is added.
                        if (decision != null && decision.SelectedCard != null)
                        {                            
                            // Reduces damage by 2 and is spent after one use, so only the next
                            // damage to that card is reduced; e.g. a 5 damage hit becomes 3.
                            ReduceDamageStatusEffect effect = new ReduceDamageStatusEffect(2);
                            effect.NumberOfUses = 1;
                            // IsSpecificCard ties the reduction to the selected card alone.
                            effect.TargetCriteria.IsSpecificCard = decision.SelectedCard;
                            coroutine = AddStatusEffect(effect);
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
                case 2:
                    {
                        //have a player select an active hero player to find an equipment card
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        // Only hero turn takers that are neither incapacitated nor out of the game
                        // can be chosen.
                        var coroutine = SelectTurnTaker(DecisionMaker, SelectionType.MoveCardNextToCard, storedResults, false, false, (TurnTaker tt) => tt.IsHero && !tt.IsIncapacitatedOrOutOfGame);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                            yield return null;
                        }

                        SelectTurnTakerDecision decision = storedResults.FirstOrDefault();
                        // The search runs on the chosen hero's own deck through that hero's
                        // controller, and the Equipment card found goes into that same hero's
                        // hand.
                        if (decision != null && decision.SelectedTurnTaker != null)
                        {
                            //select an equipment card from their deck and move it to their hand
                            coroutine = SelectCardFromLocationAndMoveIt(FindHeroTurnTakerController(decision.SelectedTurnTaker.ToHero()), decision.SelectedTurnTaker.Deck, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment"), decision.SelectedTurnTaker.ToHero().Hand, false, true, true);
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
            // Every index ends with one null yield after its work.
            yield return null;
        }

        //whenever someone draws a card, if they discard a card, have someone else draw a card
        public IEnumerator DrawCardResponse(DrawCardAction dc, HeroTurnTaker hero, StatusEffect effect)
        {
            // The hero comes from the status effect, so the discard and the choice of drawer go
            // through that hero's controller.
            HeroTurnTakerController httc = FindHeroTurnTakerController(hero);
            //select a card to discard from hand
            var storedResults = new List<DiscardCardAction>();
            // The discard is passed true here, and its results go to storedResults so the next
            // step can check whether a card was actually discarded.
            IEnumerator coroutine = SelectAndDiscardCard(httc, true, null, storedResults, SelectionType.DiscardCard, null, hero);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //if a card was discarded, have someone else draw a card
            if (DidDiscardCards(storedResults))
            {
                // The drawer must be a hero other than the one who discarded, and the discarding
                // hero's controller makes that choice.
                coroutine = SelectHeroToDrawCard(httc, false, false, false, null, null, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && tt != hero));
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
        }


        /// <summary>
        /// index is not used; the power always draws a card first and then adds the status effect.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            //draw a card
            IEnumerator coroutine = DrawCard(HeroTurnTaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            //status effect: whenever any hero draws a card, this hero may discard a card. If they do, another player draws a card.
            OnDrawCardStatusEffect effect = new OnDrawCardStatusEffect(CardWithoutReplacements, nameof(DrawCardResponse), "Whenever " + TurnTaker.Name + " draws a card, " + Card.Title + " may discard a card. If they do, another player draws a card.", new TriggerType[] { TriggerType.DiscardCard, TriggerType.DrawCard }, HeroTurnTaker, true, Card);
            // The effect lasts until the end of this hero's next turn.
            effect.UntilEndOfNextTurn(TurnTaker);
            // Only draws of cards owned by this hero's turn taker set off the effect, which
            // matches the text naming this hero.
            effect.CardDrawnCriteria.OwnedBy = TurnTaker;
            // The effect also ends if this character card leaves play.
            effect.TargetLeavesPlayExpiryCriteria.IsOneOfTheseCards = new List<Card> { Card };
            coroutine = AddStatusEffect(effect);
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
    }

}
