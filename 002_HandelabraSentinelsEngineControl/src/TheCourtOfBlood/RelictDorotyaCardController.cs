/*
 * The card takes 1 extra radiant damage and, at the end of its owner's turn, deals 1 infernal
 * damage to each non-vampire target.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class RelictDorotyaCardController : CardController
	{
		public RelictDorotyaCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageType == DamageType.Radiant && dd.Target == Card, 1);
			// TargetType.All hits every matching target, not just one.
			AddDealDamageAtEndOfTurnTrigger(TurnTaker, Card, (Card c) => !c.IsVampire, TargetType.All, 1, DamageType.Infernal);
		}
	}
}
