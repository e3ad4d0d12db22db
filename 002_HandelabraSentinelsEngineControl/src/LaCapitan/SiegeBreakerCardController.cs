using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitan
{
    /// <summary>
    /// Crew that shrugs off some damage and hits the two strongest hero targets each end of turn.
    /// </summary>
    public class SiegeBreakerCardController : CardController
    {
        public SiegeBreakerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 2);
        }

        public override void AddTriggers()
        {
            // Reduce damage dealt to this card by 1.
            AddReduceDamageTrigger((Card c) => c == Card, 1);

            // At the end of your turn, this card deals the 2 hero targets with the highest HP H-2 irreducible fire damage each.
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, DealDamageResponse, TriggerType.DealDamage, null);
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The true argument makes the damage irreducible; with H = 3 each of the 2 highest HP
            // hero targets takes 1 fire damage, and with H = 2 they take 0.
            var coroutine = base.DealDamageToHighestHP(base.Card, 1, (Card card) => card.IsHero, this.H - 2, DamageType.Fire, true, false, null, 2, null, null, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
