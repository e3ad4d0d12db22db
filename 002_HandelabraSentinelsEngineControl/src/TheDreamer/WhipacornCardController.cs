using System;
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// Target that hits the highest-HP non-villain at the end of its owner's turn and silences that
	/// target.
	/// </summary>
	public class WhipacornCardController : CardController
	{
		public WhipacornCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1);
		}
		
		public override void AddTriggers()
		{
            // At the end of your turn, this card deals the non-villain target with the highest HP {H - 2} melee damage. That target cannot deal damage until the start of your next turn.
			AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, TriggerType.DealDamage);
		}
		
		private IEnumerator DealDamageResponse(PhaseChangeAction a)
		{
            IEnumerator coroutine;
            // With 4 heroes the damage is 2. The follow-up applies only to targets actually dealt
            // damage, so a target whose damage is fully prevented can still deal damage.
            coroutine = DealDamageToHighestHP(base.Card, 1, (Card c) => !c.IsVillain, this.H - 2, DamageType.Melee, false, false, null, 1, new Func<DealDamageAction, IEnumerator>(TargetsDealtDamageCannotDealDamageUntilTheStartOfNextTurnResponse), null, false);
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
