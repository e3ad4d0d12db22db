/*
 * The character card for a hero with three incapacitated abilities and one power that can repeat.
 * Abilities 0 and 1 let a player pick a hero turn taker and give it a one-use status effect that
 * adds one action to its play phase or draw phase. Ability 2 moves the top card of a chosen active
 * hero's trash into that hero's hand, or reports that the trash is empty. The power deals 1 melee
 * damage to a chosen target, then offers to move a burst card from this hero's trash into the
 * deck. If a card was moved, the power is used again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.Tachyon
{
    public class FreedomFiveTachyonCharacterCardController : HeroCharacterCardController
    {
        public FreedomFiveTachyonCharacterCardController(Card card, TurnTakerController turnTakerController)
        : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // SelectHeroTurnTaker writes its decision into this list, so the list is
                        // read only after the coroutine has finished.
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        IEnumerator e = this.SelectHeroTurnTaker(DecisionMaker, SelectionType.PlayExtraCard, storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        SelectTurnTakerDecision cardsResult = storedResults.FirstOrDefault<SelectTurnTakerDecision>();
                        // Nothing is added if no decision was stored or no turn taker was chosen.
                        if (cardsResult != null && cardsResult.SelectedTurnTaker != null)
                        {
                            // Adds one action to the chosen turn taker's play-card phase, and
                            // NumberOfUses of 1 limits the effect to a single use.
                            IncreasePhaseActionCountStatusEffect extraPlay = new IncreasePhaseActionCountStatusEffect(1);
                            extraPlay.ToTurnPhaseCriteria.Phase = new Phase?(Phase.PlayCard);
                            extraPlay.ToTurnPhaseCriteria.TurnTaker = cardsResult.SelectedTurnTaker;
                            extraPlay.NumberOfUses = new int?(1);
                            e = AddStatusEffect(extraPlay);
                            if (UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(e);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(e);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // Same flow as ability 0, but the one-use extra action goes to the chosen
                        // hero's draw-card phase.
                        List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
                        IEnumerator e = this.SelectHeroTurnTaker(DecisionMaker, SelectionType.PlayExtraCard, storedResults);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        SelectTurnTakerDecision cardsResult = storedResults.FirstOrDefault<SelectTurnTakerDecision>();
                        if (cardsResult != null && cardsResult.SelectedTurnTaker != null)
                        {
                            // The increase is again 1, with one use, so the chosen hero can draw
                            // one extra card once.
                            IncreasePhaseActionCountStatusEffect extraDraw = new IncreasePhaseActionCountStatusEffect(1);
                            extraDraw.ToTurnPhaseCriteria.Phase = new Phase?(Phase.DrawCard);
                            extraDraw.ToTurnPhaseCriteria.TurnTaker = cardsResult.SelectedTurnTaker;
                            extraDraw.NumberOfUses = new int?(1);
                            e = AddStatusEffect(extraDraw);
                            if (UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(e);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(e);
                                yield return null;
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        List<SelectTurnTakerDecision> resultTurnTakers = new List<SelectTurnTakerDecision>();
                        // The filter admits only hero turn takers that are neither incapacitated
                        // nor out of the game, and HeroTurnTakerController makes the choice
                        // instead of DecisionMaker.
                        IEnumerator e = this.SelectTurnTaker(HeroTurnTakerController, SelectionType.PlayExtraCard, resultTurnTakers, false, false, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame && tt.IsHero);
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(e);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(e);
                            yield return null;
                        }
                        // Takes the first completed decision that names a turn taker. An
                        // unfinished decision, or one with no selection, leaves turnTaker null,
                        // and the ability does nothing.
                        TurnTaker turnTaker = (from d in (from d in resultTurnTakers
                                                          where d.Completed && d.SelectedTurnTaker != null
                                                          select d)
                                               select d.SelectedTurnTaker).FirstOrDefault<TurnTaker>();
                        if (turnTaker != null)
                        {
                            // TopCard is read before the count check, but it is used only in the
                            // non-empty branch.
                            Card trashCard = turnTaker.Trash.TopCard;
                            IEnumerator message;
                            // For example, with a trash of 3 cards the top card moves to the
                            // hero's hand and the move is reported; with an empty trash only the
                            // empty message is sent.
                            if (turnTaker.Trash.Cards.Count<Card>() > 0)
                            {
                                // ToHero turns the chosen turn taker into a hero to reach its
                                // hand, which depends on the filter above having admitted only
                                // heroes.
                                IEnumerator moveToHand = this.MoveCard(trashCard, turnTaker.ToHero().Hand, false, false, false, true, false, null, null, null, false, false, false);
                                // The message names this card's turn taker as the one moving the
                                // card. It is built here but sent only after the move has run.
                                message = base.SendMessage(TurnTaker.Name + " moves " + trashCard.Title + " from the top of " + turnTaker.Trash.GetFriendlyName() + " to " + turnTaker.Name + "'s hand.", Priority.Medium, new Card[]
                                {
                                    trashCard
                                }, false);
                                if (base.UseUnityCoroutines)
                                {
                                    yield return base.GameController.StartCoroutine(moveToHand);
                                }
                                else
                                {
                                    base.GameController.ExhaustCoroutine(moveToHand);
                                    yield return null;
                                }
                            }
                            else
                            {
                                message = base.SendMessage(turnTaker.Trash.GetFriendlyName() + " is empty.", Priority.Medium, null, false);
                            }
                            // Whichever message applies, the move report or the empty notice, is
                            // sent last.
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(message);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(message);
                                yield return null;
                            }
                        }
                        break;
                    }
            }
            // An index other than 0, 1 or 2 matches no case and only reaches this yield.
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // First step: the player picks a target, and this card deals it 1 melee damage.
            IEnumerator e = base.SelectTargetAndDealDamage(this.Card, 1, DamageType.Melee, false, false, null, null, null, false, false, null, null, false, null, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            // The destination is this hero's own deck; the flags passed to MoveCardDestination
            // decide where in the deck the card goes.
            MoveCardDestination moveTopDeck = new MoveCardDestination(base.TurnTaker.Deck, true, false, false);
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // Only burst cards in this hero's trash qualify. The decision is stored so the method
            // can check afterwards whether a card was actually chosen.
            e = base.SelectCardFromLocationAndMoveIt(base.DecisionMaker, base.TurnTaker.Trash, new LinqCardCriteria((Card c) => c.IsBurst, "burst", true, false, null, null), moveTopDeck, false, true, false, true, false, storedResults, true, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(e);
            }
            else
            {
                base.GameController.ExhaustCoroutine(e);
                yield return null;
            }
            SelectCardDecision cardsResult = storedResults.FirstOrDefault<SelectCardDecision>();
            // The power repeats only when a burst card was chosen. For example, with two burst
            // cards in trash and a choice made each time, it deals damage, moves one, deals damage
            // again, moves the other, and deals damage a third time, then stops with no burst
            // cards left.
            if (cardsResult != null && cardsResult.SelectedCard != null)
            {
                // The true argument is passed through to SendMessage as given. The message comes
                // before the repeated power so it shows first.
                e = base.SendMessage(this.Card.Title + " uses this power again.", Priority.Low, null, true);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
                // Re-enters power index 0 of this card through GameController, with this card's
                // source attached, instead of calling the method directly.
                e = base.GameController.UsePower(this.Card, 0, true, base.GetCardSource(null));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(e);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(e);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
