using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Controller.Megalopolis
{
	/// <summary>
	/// Has this environment card deal projectile damage to the strongest villain target, and leave
	/// play when a villain card forces a discard.
	/// </summary>
	public class PoliceBackupCardController : CardController
	{
		public PoliceBackupCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows players which villain target currently has the highest HP, the one the
			// end-of-turn damage will hit.
			SpecialStringMaker.ShowVillainTargetWithHighestHP(1, 1);
		}

		public override void AddTriggers()
		{
			// At the end of the environment turn, this card deals the villain target with the highest hit points 1 projectile damage.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, DealDamageResponse, TriggerType.DealDamage);

			// When a villain card causes a discard, destroy this card.
			AddTrigger((DiscardCardAction discardCard) => discardCard.CardSource.Card.IsVillain, DestroyThisCardResponse, TriggerType.DestroyCard, TriggerTiming.Before);
		}

		private IEnumerator DealDamageResponse(PhaseChangeAction phaseChange)
		{
			// Picks 1 villain target with the highest HP and deals it 1 projectile damage; ties
			// are resolved by the helper.
			IEnumerator damage = this.DealDamageToHighestHP(this.Card, 1, (Card c) => c.IsVillain, 1, DamageType.Projectile);
			if (this.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(damage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(damage);
			}
			yield break;
		}
	}
}
