using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TombOfAnubis
{
    public class CastIntoTheUnderworldCardController : CardController
    {
        //==============================================================
        // All damage dealt by Environment Targets
        // deals 1 additional damage.
        // At the start of the environment turn, if there are
        // {H} or more Environment cards in play, 
        // destroy this card.
        //==============================================================

        public CastIntoTheUnderworldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            //display the number of environment cards around
            this.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"));
        }

        public override void AddTriggers()
        {
            //"All damage dealt by Environment Targets deals 1 additional damage."
            Func<DealDamageAction, bool> damageCriteria = (DealDamageAction dealDamage) => dealDamage.DamageSource.IsEnvironment && dealDamage.DamageSource.IsTarget;
            this.AddIncreaseDamageTrigger(damageCriteria, 1);

            //START — Destroy this if {H} or more environment cards in play
            this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, this.DestroyThisCardResponse, TriggerType.DestroyCard,
                (PhaseChangeAction p) => base.FindCardsWhere((Card card) => card.IsInPlay && card.IsEnvironment, false).Count() >= H
            );

        }

    }
}
