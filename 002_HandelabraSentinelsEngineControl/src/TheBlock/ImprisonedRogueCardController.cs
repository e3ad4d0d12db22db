/*
 * Adds 1 to damage dealt by inmate cards. At the start of its own turn, this card destroys the
 * agent with the highest HP, or posts a message when no agent is in play with game text. The
 * constructor's special string previews that highest-HP agent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheBlock
{
    public class ImprisonedRogueCardController : Handelabra.Sentinels.Engine.Controller.CardController
    {
        public ImprisonedRogueCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowHighestHP(1, null, new LinqCardCriteria((Card c) => c.IsAgent, "agent"), null);
        }

        public override void AddTriggers()
        {
            // IsCard is checked first, so the Card of a source that is not a card is never read.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.DamageSource.IsCard && dd.DamageSource.Card.IsInmate;
            this.AddIncreaseDamageTrigger(criteria, 1, null, null);
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.DestroyAgentResponse), TriggerType.PhaseChange);
        }

        private IEnumerator DestroyAgentResponse(PhaseChangeAction p)
        {
            // Checks for an agent in play with game text before the search, so the message branch
            // handles the empty case.
            if (this.FindCardsWhere((Card c) => c.IsAgent && c.IsInPlayAndHasGameText, false).Count() > 0)
            {
                List<Card> agent = new List<Card>();
                // The search writes its pick into a list owned by this method. The list is read
                // only after the coroutine has finished, and the Count check covers a search that
                // stores nothing.
                var findAgent = this.FindTargetWithHighestHitPoints(1, (Card c) => c.IsAgent, agent, null, false, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(findAgent);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(findAgent);
                    yield return null;
                }
                if (agent.Count() > 0)
                {
                    // Only the first stored agent is destroyed, so at most one agent is removed
                    // each time this response runs.
                    var destroyAgent = this.DestroyCard(agent.First());
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(destroyAgent);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(destroyAgent);
                        yield return null;
                    }
                }
            }
            else
            {
                 
                var send = this.SendMessage("There are no Agents in play for Imprisoned Rogue to destroy.");
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(send);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(send);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
