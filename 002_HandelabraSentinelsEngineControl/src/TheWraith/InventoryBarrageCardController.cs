/*
 * Plays a card that destroys this hero's own equipment cards and turns the number destroyed into
 * projectile damage dealt by the hero's character card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheWraith
{
	public class InventoryBarrageCardController : CardController
	{
		public InventoryBarrageCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Displays how many equipment cards owned by this hero are in play.
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => c.Owner == TurnTaker && IsEquipment(c), "equipment", true), owners: TurnTaker.ToEnumerable());
		}

		public override IEnumerator Play()
		{
			// Damage is twice the number of cards destroyed; for example, destroying 3 gives one
			// target 6 projectile damage.
			IEnumerator e = DestroyCardsAndDoActionBasedOnNumberOfCardsDestroyed(DecisionMaker, new LinqCardCriteria((Card c) => c.Owner == TurnTaker && IsEquipment(c),
				"equipment cards owned by " + TurnTaker.Name, false)
				, X => SelectTargetAndDealDamage(CharacterCard, X * 2, DamageType.Projectile), true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(e);
			}
			else
			{
				base.GameController.ExhaustCoroutine(e);
			}
			yield break;
		}
	}
}
