/*
 * Controls the Horus of Two Horizons version of Ra's character card. Its power draws three cards
 * and then makes the player discard two. The incapacitated abilities let a hero draw, destroy an
 * ongoing card, or move a card from one chosen villain's trash into that villain's deck. Ability 2
 * is a two-step flow in which the villain chosen first fixes both the source trash and the
 * destination deck of the move that follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Ra
{
    public class RaHorusOfTwoHorizonsCharacterCardController : HeroCharacterCardController
    {
        public RaHorusOfTwoHorizonsCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // An index other than 0, 1 or 2 matches no case and ends without effect.
            switch (index)
            {
                case 0:
                    // Ra's player chooses which hero draws one card.
                    IEnumerator drawE = SelectHeroToDrawCard(this.HeroTurnTakerController, false, true, false, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(drawE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(drawE);
                        yield return null;
                    }
                    break;
                case 1:
                    // Unlike the base character card, no count of ongoing cards is made first, so
                    // the selection opens even when no ongoing card is in play.
                    IEnumerator destroyE = base.SelectAndDestroyCard(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null), false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyE);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyE);
                        yield return null;
                    }
                    break;
                case 2:
                    // Receives the villain turn taker chosen by the selection below; it stays
                    // empty if nothing is chosen.
                    List<TurnTakerController> storedResults = new List<TurnTakerController>();
                    // Only villains that are neither incapacitated nor out of the game may be
                    // chosen.
                    IEnumerator e = base.FindVillainTurnTakerController(base.DecisionMaker, SelectionType.MoveCardOnDeck, storedResults, (TurnTaker tt) => !tt.IsIncapacitatedOrOutOfGame);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(e);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(e);
                        yield return null;
                    }
                    TurnTakerController villainToPutTrashIntoDeck = base.GetSelectedTurnTakerController(storedResults);
                    // Without a chosen villain the ability ends here, because there is no trash or
                    // deck to use.
                    if (villainToPutTrashIntoDeck != null)
                    {
                        // Any card in that villain's trash may be picked, and it goes to the same
                        // villain's deck.
                        e = base.SelectCardFromLocationAndMoveIt(this.HeroTurnTakerController, villainToPutTrashIntoDeck.TurnTaker.Trash, new LinqCardCriteria((Card card) => true, (Func<string>)null, true, false, null, null), villainToPutTrashIntoDeck.TurnTaker.Deck, false, true, false, false, false, null, false, false, null, false, false, null);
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
                    break;
            }
            yield break;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Both coroutines are built up front but run in order, so all three draws finish
            // before the discard of two begins, and the newly drawn cards can be discarded.
            IEnumerator drawE = base.DrawCards(this.HeroTurnTakerController, 3, false, false, null, true, null);
            IEnumerator discardE = base.SelectAndDiscardCards(this.HeroTurnTakerController, new int?(2), false, null, null, false, null, null, null, SelectionType.DiscardCard, null);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawE);
                yield return base.GameController.StartCoroutine(discardE);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawE);
                base.GameController.ExhaustCoroutine(discardE);
                yield return null;
            }
            yield return null;
            yield break;
        }
    }
}
