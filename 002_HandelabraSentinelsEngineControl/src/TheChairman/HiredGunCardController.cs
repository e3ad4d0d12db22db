using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheChairman
{
    /// <summary>
    /// Hired Gun is a plain card whose only effect is an end-of-turn damage trigger.
    /// </summary>
    public class HiredGunCardController : CardController
    {
        public HiredGunCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override void AddTriggers()
		{
			//At the end of your turn, this card deals all hero targets 2 projectile damage
			base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, Card, (Card card) => card.IsHero, TargetType.All, 2, DamageType.Projectile);
		}
	}
}
