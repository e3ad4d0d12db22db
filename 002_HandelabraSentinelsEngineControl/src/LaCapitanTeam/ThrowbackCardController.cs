/*
 * Makes the environment take a full turn right now while shielding villain targets from
 * environment-card damage during that turn. The one-shot stays out of the trash after play. The
 * immunity also checks that the active phase's ephemeral source is this card, so damage in an
 * ordinary environment turn is unaffected.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Handelabra.Sentinels.Engine.Controller.LaCapitanTeam
{
    public class ThrowbackCardController : CardController
    {
        public ThrowbackCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }
        public override bool DoNotMoveOneShotToTrash
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator Play()
        {
            //Environment damage to villains during the environment turn taken from this card is prevented
            this.AddToTemporaryTriggerList(this.AddImmuneToDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsEnvironmentCard && dd.Target.IsVillain && this.GameController.ActiveTurnPhase.EphemeralSource == Card && this.GameController.ActiveTurnPhase.IsEnvironment));


            //THE ENVIRONMENT TAKES A FULL TURN NOW
            var becomeVillain = TakeAFullTurnNow(FindEnvironmentTurnTakerController());
            // The immunity trigger is registered before the turn starts, so it already covers the
            // first environment damage of that turn.
            if (this.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(becomeVillain);
            }
            else
            {
                this.GameController.ExhaustCoroutine(becomeVillain);
                yield return null;
            }
        }




    }
}
