/*
 * At the end of its owner's turn, the card deals the vampire with the highest HP 2 melee damage
 * and then 1 radiant damage. It gains 3 HP whenever damage from it destroys a vampire.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace Handelabra.Sentinels.Engine.Controller.TheCourtOfBlood
{
	public class HunterFulepetCardController : CardController
	{
		public HunterFulepetCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{
			
		}

		public override void AddTriggers()
		{
			// The list is built once when triggers are added and is reused each turn.
			List<DealDamageAction> info = new List<DealDamageAction>();
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 2, DamageType.Melee));
			info.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Radiant));
			AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, (PhaseChangeAction p) => DealMultipleInstancesOfDamageToHighestHP(info, (Card c) => c.IsVampire, 1, 1), TriggerType.DealDamage);
			// The is check guards the cast, so destructions caused by anything other than damage,
			// or by damage from another source, are ignored.
			AddTrigger<DestroyCardAction>((DestroyCardAction d) => d.CardToDestroy.Card.IsVampire && d.WasCardDestroyed && d.ActionSource is DealDamageAction && ((DealDamageAction)d.ActionSource).DamageSource.IsSameCard(Card), (DestroyCardAction p) => GainHP(Card, 3), TriggerType.GainHP, TriggerTiming.After);
		}
	}
}
