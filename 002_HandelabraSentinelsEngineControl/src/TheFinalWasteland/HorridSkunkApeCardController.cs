using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller.TheFinalWasteland;

namespace Handelabra.Sentinels.Engine.Controller.TheFinalWasteland
{
	/// <summary>
	/// Environment target that deals 1 melee damage at the end of each environment turn to one
	/// chosen target other than itself.
	/// </summary>
	public class HorridSkunkApeCardController : CardController
	{
		public HorridSkunkApeCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}
		public override void AddTriggers()
		{
            //At the end of the environment turn, this card deals 1 target 1 melee damage.
            base.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, base.Card, (Card c) => c != base.Card, TargetType.SelectTarget, 1, DamageType.Melee, false, false, 1, 1, null, null);
		}
	}
}
