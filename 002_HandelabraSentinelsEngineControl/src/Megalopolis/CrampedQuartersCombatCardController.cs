using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Makes all damage melee, then adds 1 to it, and removes itself at the next environment turn
	/// start.
	/// </summary>
	public class CrampedQuartersCombatCardController : CardController
	{
		public CrampedQuartersCombatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// All damage is melee damage.
			AddChangeDamageTypeTrigger((DealDamageAction dealDamage) => true, DamageType.Melee);

			// Increase melee damage by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction dealDamage) => true;
			// The criteria is not limited to melee; it covers all damage because every type was
			// already changed to melee above.
			AddIncreaseDamageTrigger(criteria, 1);

			// At the start of the environment turn, destroy this card.
			AddStartOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DestroyThisCardResponse, TriggerType.DestroyCard);
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

	}
}
