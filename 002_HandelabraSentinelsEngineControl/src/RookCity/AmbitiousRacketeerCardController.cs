/*
 * Playing this card does nothing at once; its effect lies in two triggers on its own turn. At the
 * end of that turn it deals 2 projectile damage to selected hero targets, and at the start of the
 * next it regains 2 HP.
 */
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public class AmbitiousRacketeerCardController : CardController
	{
		public AmbitiousRacketeerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			yield return null;
		}

		public override void AddTriggers()
		{
			this.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.Card, (Card c) => c.IsHero, TargetType.SelectTarget, 2, DamageType.Projectile, false, false, 1, H - 1, null, null);
			// Matches only this card's own turn taker, so the healing happens once per round.
			this.AddStartOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker, (PhaseChangeAction p) => this.GainHP(base.Card, 2), TriggerType.GainHP, null);
		}
	}
}
