/*
 * Keeps two modifiers active while the card is in play. Damage from Mainstay goes up by 1 and
 * damage to Mainstay goes down by 1, so a 3-point hit from Mainstay becomes 4 and a 3-point hit on
 * Mainstay becomes 2.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheSentinels
{
	public class DurasteelChainsCardController : SentinelCardController
	{
		public DurasteelChainsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

		}
		public override void AddTriggers()
		{
			/*
			 * Mainstay deals 1 additional damage.
			 * Mainstay takes 1 less damage from each damage source.
			 */

			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(Mainstay), 1);
			AddReduceDamageTrigger((Card c) => c == Mainstay, 1);
		}
	}
}
