/*
 * At the end of its owner's turn, this card deals 1 energy damage to hero targets. It uses the
 * engine's end-of-turn damage helper with TargetType.All.
 */
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.MobileDefensePlatform
{
	public class BattalionGunnerCardController : CardController
	{
		#region Constructors	
		public BattalionGunnerCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
            
		}
		#endregion		

		#region Public Methods	
        public override void AddTriggers()
        {
            AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c.IsHero, TargetType.All, 1, DamageType.Energy, false);
        }
		#endregion Public Methods	

		#region Private Methods	


		#endregion Private Methods	

		#region RCCs


		#endregion
	}
}
