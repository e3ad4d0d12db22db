/*
 * Villain card that, at the end of its owner's turn, deals 2 fire damage to the hero target with
 * the lowest HP. It then hands each resulting damage action to the base class's
 * TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse.
 */
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.KaargraWarfang
{
    public class AshclawRVelosCardController : CardController
    {

        public AshclawRVelosCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowHeroTargetWithLowestHP(1, 1);
        }

        public override void AddTriggers()
        {
            base.AddEndOfTurnTrigger(tt => tt == this.TurnTaker, (PhaseChangeAction p) => DealDamageToLowestHP(this.Card, 1, (Card c) => c.IsHero, 2, DamageType.Fire, false, false, null, 1, null, new System.Func<DealDamageAction, System.Collections.IEnumerator>(TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse)), TriggerType.DealDamage);
        }
   
    }
}
