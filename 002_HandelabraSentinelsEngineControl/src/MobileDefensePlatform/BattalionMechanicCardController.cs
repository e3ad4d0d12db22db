/*
 * At the end of its owner's turn, Structure cards regain 1 HP through GainHP, with this card's
 * decision maker passed to the call.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
	public class BattalionMechanicCardController : CardController
	{
		#region Constructors	
		public BattalionMechanicCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            
		}
		#endregion		

		#region Public Methods	
        public override void AddTriggers()
        {
            // The phase-change argument is unused, and the GainHP coroutine is returned directly
            // as the trigger response.
            this.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction p) => GainHP(this.DecisionMaker, (Card c) => c.IsStructure, 1, null, false, null, null), TriggerType.GainHP);
        }

		#endregion Public Methods	

		#region Private Methods	


		#endregion Private Methods	

		#region RCCs


		#endregion
	}
}
