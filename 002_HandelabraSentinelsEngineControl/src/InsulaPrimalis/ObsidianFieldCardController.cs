/*
 * While in play, this card raises all damage by 1. At the end of each hero turn, if that hero
 * holds at least 2 cards, the player is offered a discard of 2, and the card destroys itself when
 * 2 discards are reported.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Controller.InsulaPrimalis
{
    public class ObsidianFieldCardController : CardController
    {
        public ObsidianFieldCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The criterion accepts every DealDamageAction, so damage from any source to any
            // target is increased by 1.
            Func<DealDamageAction, bool> damageCriteria = (DealDamageAction dealDamage) => true;
            this.AddIncreaseDamageTrigger(damageCriteria, 1);

            // The trigger fires only on hero turns and only when the turn's hero holds 2 or more
            // cards. A hand of 0 or 1 means the player is never asked.
            AddEndOfTurnTrigger((TurnTaker tt) => tt.IsHero, EndOfHeroTurnResponse, new[] { TriggerType.DiscardCard, TriggerType.DestroyCard }, (PhaseChangeAction p) => p.ToPhase.TurnTaker.ToHero().Hand.Cards.Count() >= 2);
            
        }

        private IEnumerator EndOfHeroTurnResponse(PhaseChangeAction phaseChange)
        {
            List<DiscardCardAction> storedResults = new List<DiscardCardAction>();
            // The hero check is repeated because ToHero is called on the same turn taker below.
            if (phaseChange.ToPhase.TurnTaker.IsHero)
            {
                // Each discard is recorded in storedResults so that the count can be checked after
                // the selection finishes.
                IEnumerator coroutine = base.SelectAndDiscardCards(base.GameController.FindHeroTurnTakerController(phaseChange.ToPhase.TurnTaker.ToHero()), new int?(2), true, null, storedResults, false, null, null, null, SelectionType.DiscardCard, null);
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(coroutine);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
                //If they do, destroy this card.
                if (base.DidDiscardCards(storedResults, new int?(2)))
                {
                    coroutine = base.DestroyCard(this.Card, false, null, null, null, null, null, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(coroutine);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(coroutine);
                        yield return null;
                    }
                }
            }
            yield break;
        }
    }
}
