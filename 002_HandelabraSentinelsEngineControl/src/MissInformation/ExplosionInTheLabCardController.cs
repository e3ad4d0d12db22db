/*
 * Gives a villain card two triggers on the villain turn. At the end of the turn, each hero with
 * three or more cards in play destroys one of their non-character cards. At the start of the turn,
 * a hero may be selected to discard their hand, and if one is selected this card destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MissInformation
{
    public class ExplosionInTheLabCardController : CardController
    {
        public ExplosionInTheLabCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The in-play count includes every card the hero has in play, character card included. A
        /// character card plus two other cards already meets the threshold of 3.
        /// </summary>
        public override void AddTriggers()
        {
            //At the end of the villain turn, each player destroys a non-character card if they have 3 or more cards in play.
            base.AddEndOfTurnTrigger(tt => tt == TurnTaker,
                (PhaseChangeAction p) => base.EachPlayerDestroysTheirCards(new LinqTurnTakerCriteria(tt => tt.IsHero && tt.GetCardsWhere(c => c.IsInPlay).Count() >= 3, "heroes with 3 or more cards in play"),
                new LinqCardCriteria(c => !c.IsCharacter), 1, null, null), TriggerType.DestroyCard);
            //At the start of the villain turn, a hero may discard their hand. If one does, destroy this card.
            AddStartOfTurnTrigger(tt => tt == TurnTaker, DiscardHandToDestroy, new TriggerType[] { TriggerType.DiscardCard, TriggerType.DestroyCard });
        }

        /// <summary>
        /// Runs at the start of the villain turn and decides whether this card leaves play.
        /// </summary>
        private IEnumerator DiscardHandToDestroy(PhaseChangeAction p)
        {
            List<SelectTurnTakerDecision> storedResults = new List<SelectTurnTakerDecision>();
            IEnumerator coroutine = SelectHeroToDiscardTheirHand(DecisionMaker, true, false, false, null, storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // Destruction depends only on a hero having been selected. If storedResults is empty
            // or its first decision has no selected turn taker, the card stays in play.
            if (storedResults.Count() > 0 && storedResults.First().SelectedTurnTaker != null)
            {
                coroutine = base.DestroyCard(Card);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                }
            }
        }
    }
}
