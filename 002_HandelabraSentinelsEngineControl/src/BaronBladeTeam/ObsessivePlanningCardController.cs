/*
 * At the start of its owner's turn, this card looks for hero equipment or ongoing cards in play.
 * If any exist, the decision maker selects and destroys 2 of them, and this card destroys itself
 * only if both destructions succeed. If none exist, it sends a low-priority message and writes the
 * same text to the debug log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.BaronBladeTeam
{
    public class ObsessivePlanningCardController : CardController
    {
        public ObsessivePlanningCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyHeroCardsResponse, TriggerType.DestroyCard);
        }

        private IEnumerator DestroyHeroCardsResponse(PhaseChangeAction phaseChange)
        {
            // This pre-check requires IsInPlay, which the selection criteria below do not. It
            // routes the case where no matching card is in play to the message branch instead of a
            // selection.
            if (GameController.FindCardsWhere(c => c.IsInPlay && c.IsHero && (this.IsEquipment(c) || c.IsOngoing), true).Any())
            {            
                var storedResults = new List<DestroyCardAction>();
                // storedResultsAction collects one DestroyCardAction for each attempt, and those
                // results decide the self-destruction afterwards.
                IEnumerator coroutine = this.SelectAndDestroyCards(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsHero && (this.IsEquipment(c) || c.IsOngoing), "hero ongoing or equipment"), 2, false, storedResultsAction: storedResults);
                if(base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(coroutine);
                } else {
                    this.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                // Only actions with WasCardDestroyed are counted. For example, if just one
                // matching card exists, or one destruction is prevented, the count is 1 and this
                // card stays in play.
                if(storedResults.Count((DestroyCardAction d) => d.WasCardDestroyed) == 2)
                {
                    // Destroy this card
                    coroutine = this.DestroyCard(this.Card, false);
                    if(base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            } else {
                // The message is sent with Low priority and carries this card's source, so it does
                // not interrupt play.
                IEnumerator message = GameController.SendMessageAction("There are no hero equipment or ongoing cards in play for Baron Blade to destroy.", Priority.Low, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(message);
                } else {
                    GameController.ExhaustCoroutine(message);
                    yield return null;
                }
                Log.Debug("There are no hero equipment or ongoing cards in play for Baron Blade to destroy.");
            }
        }
    }
}
