using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Handelabra.Sentinels.Engine.Controller.SilverGulch1883
{
	public class StoutBarrelCardController : CardController
	{
		
		public StoutBarrelCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		public override void AddTriggers()
		{
			// All damage dealt to gunmen is redirected to this card instead.
			this.AddRedirectDamageTrigger((DealDamageAction dd) => dd.Target.IsGunman, () => Card, false);
			// At end of environment turn, play the top card of the environment deck.
			this.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, new Func<PhaseChangeAction, IEnumerator>(this.PlayTheTopCardOfTheEnvironmentDeckResponse), TriggerType.PlayCard, null);
		}
	}
}
