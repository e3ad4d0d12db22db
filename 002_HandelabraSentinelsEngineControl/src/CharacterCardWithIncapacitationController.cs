/*
 * Handles a character card that flips instead of being destroyed: a destroy attempt on the
 * unflipped card becomes a flip action that carries the destroy's source. Just before the front
 * side flips, the card stops being a target. If its turn taker is now incapacitated or out of
 * game, the turn taker is cleared from play: triggers are pruned, borrowed cards go to their
 * owners' trashes, its remaining cards are removed from the game, token pools are reset and turn
 * phases are updated. Otherwise only this card's triggers are removed. After the flip, hero and
 * villain team cards get their side triggers added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CharacterCardWithIncapacitationController : CharacterCardController
    {
        public CharacterCardWithIncapacitationController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override bool CanBeDestroyed
        {
            get
            {
                // The card always reports that it cannot be destroyed, and DestroyAttempted below
                // answers destroy attempts with a flip.
                return false;
            }
        }

        public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
            // An already flipped card ignores the attempt, so a second destroy does not flip it
            // back.
            if (!CardWithoutReplacements.IsFlipped)
            {
                //Have them respond to the destroy by flipping instead
                FlipCardAction deathAction = new FlipCardAction(GameController, this, false, false, destroyCard.ActionSource);
                IEnumerator deathRoutine = DoAction(deathAction);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(deathRoutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(deathRoutine);
                    yield return null;
                }
            }
            yield break;
        }

        public override IEnumerator BeforeFlipCardImmediateResponse(FlipCardAction flip)
        {
            // Only the flip away from the front side does the cleanup; flipping back skips all of
            // it.
            if (!CardWithoutReplacements.IsFlipped)
            {
                if (CardWithoutReplacements.IsTarget)
                {
                    //Make old character not a target.
                    RemoveTargetAction removeTarget = new RemoveTargetAction(GameController, CardWithoutReplacements);
                    IEnumerator removeTargetRoutine = DoAction(removeTarget);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(removeTargetRoutine);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(removeTargetRoutine);
                        yield return null;
                    }
                }



                // When the turn taker is incapacitated, status effects and out-of-play triggers
                // are kept, along with triggers from its other cards that are still in play and
                // not under a card. Every other trigger sourced from this turn taker's cards is
                // removed.
                if (TurnTakerControllerWithoutReplacements.IsIncapacitatedOrOutOfGame == true)
                {
                    // Remove other triggers besides their own.
                    GameController.RemoveTriggers(t => t.CardSource != null
                        &&
                        t.CardSource.CardController.TurnTakerControllerWithoutReplacements == TurnTakerControllerWithoutReplacements
                        && !t.IsStatusEffect && !t.IsOutOfPlayTrigger
                        && (t.CardSource != null && (t.CardSource.CardController == this || !t.CardSource.Card.IsInPlayAndNotUnderCard)));

                    // Have each of their cards and cards under their cards in play leave the game.
                    // (this includes this card, which will remove its own triggers)
                    IEnumerable<Card> list = TurnTakerControllerWithoutReplacements.TurnTaker.GetAllCards(true);
                    List<Card> subCards = new List<Card>();
                    // Collects cards belonging to other owners that lie under this turn taker's
                    // cards, and for heroes also those in hand, deck or trash. These go to their
                    // owners' trashes instead of out of the game.
                    subCards.AddRange(list.SelectMany((c) => c.UnderLocation.Cards.Where((co) => co.Owner != TurnTakerControllerWithoutReplacements.TurnTaker)));
                    if (TurnTakerControllerWithoutReplacements.TurnTaker.IsHero)
                    {
                        HeroTurnTaker httk = TurnTakerControllerWithoutReplacements.ToHero().HeroTurnTaker;

                        subCards.AddRange(httk.Hand.Cards.Union(httk.Deck.Cards).Union(httk.Trash.Cards).Where((c) => c.Owner != TurnTakerControllerWithoutReplacements.TurnTaker));
                    }
                    foreach (Card card in subCards)
                    {
                        IEnumerator moveRelatedCard = MoveCard(card, card.Owner.Trash, false, false, true, true);
                        if (base.UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(moveRelatedCard);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(moveRelatedCard);
                            yield return null;
                        }
                    }

                    IEnumerator moveCards = RemoveCardsFromGame(list);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveCards);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveCards);
                        yield return null;
                    }

                    // Token pools are reset only on this card, not on the turn taker's other
                    // cards.
                    if (Card.TokenPools != null)
                    {
                        foreach (TokenPool pool in Card.TokenPools)
                        {
                            pool.SetToInitialValue();
                        }
                    }

                    // Phases are updated last, after the turn taker's cards have been moved out.
                    IEnumerator updatePhases = GameController.UpdateTurnPhasesForTurnTaker(TurnTakerControllerWithoutReplacements, true);
                    if (base.UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(updatePhases);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(updatePhases);
                        yield return null;
                    }
                }
                else
                {
                    // Only this controller's triggers are removed, and the turn taker's other
                    // cards stay where they are.
                    RemoveAllTriggers();
                }
            }
        }

        protected virtual IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            // Character cards and cards off to the side stay where they are. Every other card in
            // the sequence goes to the turn taker's out-of-game location in one bulk move.
            cards = cards.Where((Card c) => !c.IsCharacter && !c.Location.IsOffToTheSide);

            IEnumerator moveCards = BulkMoveCards(cards, TurnTakerControllerWithoutReplacements.TurnTaker.OutOfGame, false, null, true);


            // The message is logged once the bulk move is built, before it actually runs.
            Log.Debug("All of " + TurnTakerControllerWithoutReplacements.Name + "'s cards are removed from the game.");
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(moveCards);
            }
            else
            {
                GameController.ExhaustCoroutine(moveCards);
                yield return null;
            }
        }

        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // Turn takers that are neither hero nor villain team add no side triggers.
            if (TurnTakerControllerWithoutReplacements.IsVillainTeam || TurnTakerControllerWithoutReplacements.IsHero)
            {
                AddSideTriggers();
            }
            yield return null;
        }

    }
}
