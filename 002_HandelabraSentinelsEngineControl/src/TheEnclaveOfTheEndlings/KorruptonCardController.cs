/*
 * At the end of its own turn, this card deals 1 melee damage to each card that is not an
 * environment card. It then deals 1 toxic damage to each target that actually took that melee
 * damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheEnclaveOfTheEndlings
{
    public class KorruptonCardController : CardController
    {
        public KorruptonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger(tt => tt == TurnTaker, DealDamageResponse, TriggerType.DealDamage);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // DealDamage fills storedResults with one action per hit, and the follow-up step
            // depends on those results.
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            IEnumerator coroutine = DealDamage(Card, (Card c) => !c.IsEnvironment, 1, DamageType.Melee, storedResults: storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }
            // DidDealDamage drops hits that dealt no damage, and Distinct keeps each target once.
            // For example, if three targets are hit and one is immune, only two are hit with toxic
            // damage.
            IEnumerable<Card> damagedTargets = (from d in storedResults
                where d.DidDealDamage
                select d.Target).Distinct();

            if (storedResults != null)
            {
                // The criterion checks membership in the melee results, so a target that took no
                // melee damage is not hit again.
                coroutine = DealDamage(Card, (Card c) => damagedTargets.Contains(c), 1, DamageType.Toxic);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                    yield return null;
                }
            }
        }
    }
}
