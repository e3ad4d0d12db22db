/*
 * While in play, reduces damage dealt to environment cards by 1. For example, 3 damage to an
 * environment target becomes 2.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
    public class ShieldGeneratorCardController : CardController
    {

        #region Constructors	

        public ShieldGeneratorCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        #endregion		

        #region Public Methods

        public override void AddTriggers()
        {
            // The criteria test the card being damaged, not the damage source.
            this.AddReduceDamageTrigger((Card c) => c.IsEnvironment, 1);
        }

        #endregion Public Methods	


        #region Private Methods	


        #endregion Private Methods	

        #region RCCs


        #endregion
    }
}
