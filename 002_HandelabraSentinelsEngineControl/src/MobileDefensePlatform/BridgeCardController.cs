/*
 * When played, destroys every Level card other than itself. While in play, it adds 1 to damage
 * dealt to environment cards and 1 to damage dealt by environment targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
    public class BridgeCardController : CardController
    {

        #region Constructors	

        public BridgeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        #endregion		

        #region Public Methods
        public override IEnumerator Play()
        {

            IEnumerator coroutine = this.DestroyCards(this.DecisionMaker, (Card c) => c.IsLevel && c != base.Card, false, null, null, null);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
                yield return null;
            }

            yield break;

        }
        public override void AddTriggers()
        {
            // Matches on the damaged card being an environment card. For example, 2 damage to an
            // environment target becomes 3.
            Func<DealDamageAction, bool> criteria = (DealDamageAction dd) => dd.Target.IsEnvironment;
            this.AddIncreaseDamageTrigger(criteria, 1);
            // This is a separate trigger that tests the source. Damage from one environment target
            // to another matches both triggers, so 2 becomes 4.
            Func<DealDamageAction, bool> environmentSourceCriteria = (DealDamageAction dd) => dd.DamageSource.IsTarget && dd.DamageSource.IsEnvironmentCard;
            this.AddIncreaseDamageTrigger(environmentSourceCriteria, 1);
        }

        #endregion Public Methods	


        #region Private Methods	


        #endregion Private Methods	

        #region RCCs


        #endregion
    }
}
