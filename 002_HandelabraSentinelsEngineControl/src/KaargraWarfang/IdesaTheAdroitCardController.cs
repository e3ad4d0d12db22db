using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    /// <summary>
    /// Minion that chips every hero target each turn and feeds the favour pool when it hits more
    /// than one.
    /// </summary>
    public class IdesaTheAdroitCardController : BloodswornCardController
    {

        public IdesaTheAdroitCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        public override void AddTriggers()
        {
            // At the end of your turn, this card deals each HERO target 1 energy damage. If more than 1 HERO target is dealt damage this way, add H - 1 tokens to {BloodswornPool}.
            AddEndOfTurnTrigger(
                (TurnTaker tt) => tt == TurnTaker,
                (PhaseChangeAction p) => DealDamageAndIncreaseTokensResponse(p),
                new TriggerType[] { TriggerType.DealDamage, TriggerType.AddTokensToPool });
        }

        private IEnumerator DealDamageAndIncreaseTokensResponse(PhaseChangeAction p)
        {
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            //Deal each HERO target 1 energy damage
            IEnumerator coroutine = DealDamage(Card, (Card c) => c.IsHero, 1, DamageType.Energy, storedResults: storedResults);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            TargetEqualityComparer eq = new TargetEqualityComparer();
            // Distinct by target equality stops one hero's multiple character cards from counting
            // as several. Example: with H = 4, two damaged heroes add 3 tokens.
            if (storedResults.Where((DealDamageAction d) => d.DamageSource.IsSameCard(Card) && d.DidDealDamage && d.Target.IsHero).Select((DealDamageAction d) => d.Target).Distinct(eq).Count() > 1)
            {
                //If more than 1 HERO target was dealt damage...
                // ...add H - 1 tokens to {BloodswornPool}
                coroutine = AddTokensToPool(BloodswornFavorPool, H - 1);
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }

        }
    }
}
