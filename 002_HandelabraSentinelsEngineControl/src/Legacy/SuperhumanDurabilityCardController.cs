/*
 * Reduces damage to this hero's character card by 3, but only when that damage is at least 5.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.Legacy
{
	public class SuperhumanDurabilityCardController : CardController
	{
		public SuperhumanDurabilityCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			AddReduceDamageTrigger((DealDamageAction dd) => dd.Amount >= 5, 3, null, (Card c) => c == CharacterCard);
		}

		/// <summary>
		/// For example, 5 damage becomes 2 while 4 is unchanged; the threshold reads the current
		/// amount, so modifiers applied earlier can decide whether this one applies.
		/// </summary>
		public override bool CanOrderAffectOutcome(GameAction action)
		{
			return action is DealDamageAction && (action as DealDamageAction).Target == CharacterCard;
		}
	}
}
