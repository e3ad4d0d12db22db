/*
 * Plays a card that lets each player move a card from their trash to the top of their deck, then
 * draws a card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Tempest
{
    public class ReclaimFromTheDeepCardController : CardController
    {
        public ReclaimFromTheDeepCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {

        }

        public override IEnumerator Play()
        {
            // The criterion accepts every card, so the only limit is what each trash holds.
            IEnumerator moveE = EachPlayerMayMoveACardFromTheirTrashToTheTopOfTheirDeck(new LinqCardCriteria((Card c) => true));
            // The draw runs after the moves, so a card just placed on top of this player's deck
            // can be the one drawn.
            IEnumerator draw = base.DrawCard();
            if(UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(moveE);
                yield return this.GameController.StartCoroutine(draw);
            }
            else
            {
                this.GameController.ExhaustCoroutine(moveE);
                this.GameController.ExhaustCoroutine(draw);
                yield return null;
            }
        }
    }
}
