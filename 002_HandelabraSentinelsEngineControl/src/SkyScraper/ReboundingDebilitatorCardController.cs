/*
 * Link card placed next to a non-hero target. Before that host deals 3 or more damage, the damage
 * is cancelled. Then, if the action is real, the player must choose between destroying this card
 * and putting it on top of its owner's deck.
 */
using System;
using System.Collections.Generic;
using System.Runtime;

using Handelabra;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.SkyScraper
{
    public class ReboundingDebilitatorCardController : LinkCardController
    {
        public ReboundingDebilitatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Hosts must be targets that are not hero cards.
            NextToCriteria = new LinqCardCriteria((Card c) => !c.IsHero && c.IsTarget, "non-hero targets", false);
            AllowFastCoroutinesDuringPretend = false;
        }

        public override void AddTriggers()
        {
            // Checked before damage resolves, against the current host: 2 damage from the host
            // passes through, and 3 or more is caught. Damage from any other source never matches.
            this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.GetCardThisCardIsNextTo()) && dd.Amount >= 3, new Func<DealDamageAction, IEnumerator>(PreventAndMoveResponse), TriggerType.DestroyCard, TriggerTiming.Before, ActionDescription.Unspecified, false, true, null, false, null);
            base.AddTriggers();
        }
        private IEnumerator PreventAndMoveResponse(DealDamageAction dd)
        {
            // The cancel runs on every pass, while the choice below waits for IsRealAction, so no
            // decision is asked for unless the action is real.
            IEnumerator coroutine = CancelAction(dd, true, true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            if (IsRealAction())
            {
                List<Function> functions = new List<Function>();
                // Both options use the same availability test on this card, IsCardIndestructible,
                // so either both can be picked or neither can.
                functions.Add(new Function(DecisionMaker, "Destroy this card", SelectionType.DestroyCard, () => this.DestroyCard(Card), !this.GameController.IsCardIndestructible(Card), Card.Title + " cannot be put back on top of " + TurnTaker.Name + "'s deck."));
                functions.Add(new Function(DecisionMaker, "Put this card on top of your deck", SelectionType.MoveCardOnDeck, () => this.MoveCard(Card, TurnTaker.Deck, false, false, false, true), !this.GameController.IsCardIndestructible(Card), Card.Title + " cannot be destroyed."));
                // Not optional, so one available option must be taken; if neither is available,
                // the message given here is shown instead.
                coroutine = SelectAndPerformFunction(DecisionMaker, functions, optional: false, storedResults: null, noSelectableFunctionMessage: Card.Title + " cannot be destroyed nor put on top of " + TurnTaker.Name + "'s deck.");
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
            yield break;
        }
    }
}
