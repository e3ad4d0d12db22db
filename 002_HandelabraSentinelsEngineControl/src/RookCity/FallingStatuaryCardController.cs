/*
 * On play, deals 3 irreducible projectile damage through the lowest-HP selection, then destroys
 * itself at the end of its own turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.RookCity
{
	public class FallingStatuaryCardController : CardController
	{
		public FallingStatuaryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			this.SpecialStringMaker.ShowLowestHP(1, () => 2, null, null);
		}

		public override IEnumerator Play()
		{
			// The criterion accepts every target, hero or not, so only HP decides who is hit.
			IEnumerator coroutine = this.DealDamageToLowestHP(base.Card, 1, (Card c) => true ,3, DamageType.Projectile, true, false, null, 2, null, null);
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(coroutine);
			}
			else
			{
				this.GameController.ExhaustCoroutine(coroutine);
				yield return null;
			}
			yield return null;
		}

		public override void AddTriggers()
		{
			// At the end of this card's turn, destroy this card.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == this.TurnTaker, (PhaseChangeAction pca) => this.DestroyThisCardResponse(pca), TriggerType.DestroyCard, null);
		}
	}
}
