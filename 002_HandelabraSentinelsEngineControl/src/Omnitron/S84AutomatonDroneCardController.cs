/*
 * At the end of its owner's turn, this drone deals energy damage equal to its own current hit
 * points to the one hero target with the highest HP; the constructor's special string shows which
 * target that is.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Omnitron
{
    public class S84AutomatonDroneCardController : CardController
    {
        public S84AutomatonDroneCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            this.SpecialStringMaker.ShowHeroTargetWithHighestHP(1, 1);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, TriggerType.DealDamage, null);
        }

        public override IEnumerator Play()
        {
            yield return null;
        }

        private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
        {
            // The amount is read from HitPoints when the response runs, so a drone damaged down to
            // 3 HP deals 3 to the highest-HP hero target.
            IEnumerator damage = this.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsHero, this.Card.HitPoints.Value, DamageType.Energy);
            if (UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(damage);
            }
            else
            {
                this.GameController.ExhaustCoroutine(damage);
                yield return null;
            }
            yield break;
        }
    }
}
