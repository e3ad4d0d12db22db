/*
 * Stores cards from the hero's hand beneath itself and spends them for energy damage. At the start
 * of the owner's turn, the player may move up to three hand cards under it. Its power destroys the
 * cards below it and lets the player deal X times 2 energy damage to one target, where X is the
 * number of cards destroyed. Before the card leaves play, everything still under it goes to the
 * owner's trash. The constructor sets up a display of how many cards are under it.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
namespace Handelabra.Sentinels.Engine.Controller.Bunker
{
    public class OmniCannonCardController : CardController
    {
        public OmniCannonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowNumberOfCardsUnderCard(Card);
        }

        public override void AddTriggers()
        {
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, MoveCardsResponse, TriggerType.MoveCard);
            AddBeforeLeavesPlayActions(MoveCardsUnderThisCardToTrash);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The criteria take cards from both UnderLocation and BelowLocation. For example,
            // destroying 3 stored cards gives X = 3 and so 6 energy damage, while destroying none
            // gives 0.
            IEnumerator e = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.Location == Card.UnderLocation || c.Location == Card.BelowLocation, "cards below " + Card.Title, false, false), (int X) => SelectTargetAndDealDamage(CharacterCard, X * 2, DamageType.Energy));
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
        }

        /// <summary>
        /// Adapter with the GameAction signature that AddBeforeLeavesPlayActions needs. It forwards
        /// to the parameterless overload.
        /// </summary>
        private IEnumerator MoveCardsUnderThisCardToTrash(GameAction gameAction)
        {
            IEnumerator move = MoveCardsUnderThisCardToTrash();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(move);
            }
            else
            {
                GameController.ExhaustCoroutine(move);
                yield return null;
            }
        }

        private IEnumerator MoveCardsUnderThisCardToTrash()
        {
            // Moves only UnderLocation cards, not BelowLocation ones, in one bulk move to this
            // turn taker's trash.
            IEnumerator move = BulkMoveCards(Card.UnderLocation.Cards, TurnTaker.Trash);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(move);
            }
            else
            {
                GameController.ExhaustCoroutine(move);
                yield return null;
            }
        }

        private IEnumerator MoveCardsResponse(PhaseChangeAction phaseChange)
        {
            // Skipped entirely on an empty hand, so no decision is shown.
            if (HeroTurnTakerController.HasCardsInHand)
            {
                // Only cards currently in this hero's hand qualify, and the decision carries this
                // card as its source.
                SelectCardsDecision decision = new SelectCardsDecision(GameController, HeroTurnTakerController, (Card c) => c.Location == HeroTurnTakerController.HeroTurnTaker.Hand, SelectionType.MoveUnderThisCard, 3, true, 0, true, false, false, null, null, null, null, GetCardSource());
                // Each selected card is moved under this card as it is chosen, and the decision is
                // passed along with the move.
                IEnumerator selectAndDoAction = GameController.SelectCardsAndDoAction(decision, (SelectCardDecision d) => MoveCard(d.SelectedCard, Card.UnderLocation, false, false, false, true, false, new List<IDecision> { d }), null, null, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(selectAndDoAction);
                }
                else
                {
                    GameController.ExhaustCoroutine(selectAndDoAction);
                    yield return null;
                }
            }
        }
    }
}
