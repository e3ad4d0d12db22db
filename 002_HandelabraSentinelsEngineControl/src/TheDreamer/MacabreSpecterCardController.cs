using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// Card controller for a target that punishes non-villain targets each turn and refills its own
	/// HP whenever another target dies.
	/// </summary>
	public class MacabreSpecterCardController : CardController
	{
		public MacabreSpecterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
            // At the end of this card's turn, it deals each non-villain target 2 psychic damage
			AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => !c.IsVillain, TargetType.All, 2, DamageType.Psychic);
			
            // Whenever another target is destroyed, restore this card to its maximum HP
			AddTrigger((DestroyCardAction d) => d.CardToDestroy.Card.IsTarget && d.WasCardDestroyed && d.CardToDestroy.Card != this.Card, RestoreHPResponse, TriggerType.GainHP, TriggerTiming.After);
		}

		/// <summary>
		/// Sets HP straight to the maximum rather than gaining HP, so the result does not depend on
		/// current HP.
		/// </summary>
		private IEnumerator RestoreHPResponse(DestroyCardAction d)
		{
			IEnumerator coroutine;
			coroutine = SetHP(this.Card, this.Card.MaximumHitPoints.Value);
			if (base.UseUnityCoroutines)
			    yield return base.GameController.StartCoroutine(coroutine);
			else
			{
			    base.GameController.ExhaustCoroutine(coroutine);
			    yield return null;
			}
		}
		
	}
}
