/*
 * Environment card controller that, at the end of its own turn, has the decision maker destroy
 * equipment cards up to a count of Game.H, or sends a message when no equipment is in play. At the
 * start of that turn it offers each player a discard to destroy it. When it is destroyed, each
 * player is offered equipment from their own trash to move into their own play area.
 */
using System;
using System.Collections;
using Handelabra;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.WagnerMarsBase
{
	public class PervasiveRedDustCardController : CardController
	{
        public PervasiveRedDustCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
			
        }

        public override void AddTriggers()
        {
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyEquipmentCardsResponse, TriggerType.DestroyCard);
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, EachPlayerMayDiscardOneCardToDestroyThisCardResponse, new TriggerType[]
            {
                TriggerType.DiscardCard,
                TriggerType.DestroyCard
            });
            AddWhenDestroyedTrigger(PutEquipmentIntoPlayResponse, TriggerType.PlayCard);
        }

        /// <summary>
        /// Counts in-play equipment first so the selection runs only when there is something to
        /// destroy.
        /// </summary>
        private IEnumerator DestroyEquipmentCardsResponse(PhaseChangeAction phaseChange)
		{
            // if there are cards to destroy
            if (this.GameController.FindCardsWhere((Card c) => c.IsInPlay && this.IsEquipment(c)).Count() > 0)
            {
                // The count passed is Game.H, the criteria match equipment, and choices are made
                // by this controller's DecisionMaker.
                IEnumerator destroyE = SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true), new int?(GameController.Game.H));
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyE);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyE);
                    yield return null;
                }
            }
            else
            {
                // The empty case sends a low-priority message to the players and writes the same
                // text to the debug log.
                IEnumerator message = GameController.SendMessageAction("There are no equipment cards in play for Pervasive Red Dust to destroy.", Priority.Low, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                }
                else
                {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There are no equipment cards in play for Pervasive Red Dust to destroy.");
            }
            yield break;
        }

        private IEnumerator PutEquipmentIntoPlayResponse(DestroyCardAction destroy)
        {
            // The source is each hero's own trash and the only destination is that same hero's
            // play area; the remaining positional arguments are passed as they stand.
            IEnumerator e = EachPlayerMovesCards(0, 1, SelectionType.MoveCardToPlayArea, new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true), (HeroTurnTaker htt) => htt.Trash, (HeroTurnTaker htt) => new List<MoveCardDestination>()
            {
                new MoveCardDestination(htt.PlayArea)
            }, null, 0, null, null, true, false, true, false, null, false);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(e);
            }
            else
            {
                GameController.ExhaustCoroutine(e);
                yield return null;
            }
            yield break;
        }
    }
}
