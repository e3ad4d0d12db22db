/*
 * At the end of its owner's turn, each hero with equipment in play destroys one of their own
 * equipment cards. If no decision was recorded, the card destroys itself, and afterwards each
 * player may move up to one card from their trash to their hand. The after-destroyed hook,
 * registered just before the self-destruction, links the two methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformationTeam
{
    public class InternalCollapseCardController : CardController
    {
        public InternalCollapseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EndOfTurnEquipmentDestroyResponse, new TriggerType[] { TriggerType.DestroyCard, TriggerType.MoveCard });
        }

        private IEnumerator EndOfTurnEquipmentDestroyResponse(PhaseChangeAction p)
        {
            List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
            // The first lambda skips heroes without equipment in play, and the second limits
            // choices to that hero's own equipment in play; decisions are collected in
            // storedResults.
            yield return base.GameController.StartCoroutine(base.EachPlayerSelectsAndDestroysCards((HeroTurnTakerController httc) => httc.HasCardsWhere((Card c) => c.IsInPlay && IsEquipment(c)), (HeroTurnTakerController httc, Card c) => IsEquipment(c) && c.IsInPlay && c.Owner == httc.TurnTaker, false, storedResults));

            // No recorded decisions, for example when no hero has equipment in play, leads to
            // self-destruction.
            if (storedResults.Count() < 1)
            {
                // Registered before DestroyCard so that the trash-to-hand step runs once the card
                // is destroyed.
                this.AddAfterDestroyedAction(PostDestroyResponse);
                yield return base.GameController.StartCoroutine(base.DestroyCard(Card));
            }
        }

        private IEnumerator PostDestroyResponse(GameAction ga)
        {
            // With a minimum of 0 and a maximum of 1, each player may take back one card of any
            // kind, or none.
            yield return this.GameController.StartCoroutine(base.EachPlayerMovesCards(
                new int?(0), 
                1, 
                SelectionType.MoveCardToHandFromTrash,
                new LinqCardCriteria((Card c) => true), 
                (HeroTurnTaker htt) => htt.Trash, 
                (HeroTurnTaker htt) => 
                    new MoveCardDestination[]
                    {
                        new MoveCardDestination(htt.Hand)
                    }, 
                null, null, null, null, false, false, true));
        }
    }
}
