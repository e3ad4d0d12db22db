/*
 * Card controller whose only effect is a standing trigger lowering by 1 the damage taken by any
 * card that is a minion or Thorathian; playing the card takes no action of its own.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class FieldLieutenantTamarCardController : CardController
	{
		
		public FieldLieutenantTamarCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Reduce damage dealt to minions and Thorathian cards by 1.
			this.AddReduceDamageTrigger((Card c) => c.IsMinion || c.IsThorathian, 1);
		}

		public override IEnumerator Play()
		{
			// A single null yield makes Play a valid coroutine that does nothing.
			yield return null;
		}
	}
}
