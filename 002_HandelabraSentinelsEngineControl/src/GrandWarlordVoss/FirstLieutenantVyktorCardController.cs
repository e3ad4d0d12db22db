/*
 * Card controller that adds 1 to damage aimed at heroes through one increase trigger registered in
 * AddTriggers; Play itself takes no action.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.GrandWarlordVoss
{
	public class FirstLieutenantVyktorCardController : CardController
	{
		
		public FirstLieutenantVyktorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// All damage dealt to Heroes is increased by 1.
			Func<DealDamageAction, bool> criteria = (DealDamageAction d) => d.Target.IsHero;
			// Only the action's Target is inspected, so the increase applies whatever the damage
			// source or type.
			this.AddIncreaseDamageTrigger(criteria, 1, null, null);
		}

		public override IEnumerator Play()
		{
			yield return null;
		}
	}
}
