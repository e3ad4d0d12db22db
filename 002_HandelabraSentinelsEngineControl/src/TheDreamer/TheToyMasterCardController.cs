using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller.TheDreamer
{
	/// <summary>
	/// Target that deals psychic damage which scales with the number of equipment cards in play.
	/// </summary>
	public class TheToyMasterCardController : CardController
	{
		public TheToyMasterCardController(Card card, TurnTakerController turnTakerController)  : base(card, turnTakerController)
		{
			// These lines feed the card's on-screen text only; they do not change which target is
			// hit.
			SpecialStringMaker.ShowNonVillainTargetWithHighestHP(1, 1);
            SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => IsEquipment(c), "equipment", true));
		}
		
		public override void AddTriggers()
		{
			// At the start of this card's turn, it deals the non-villain target with the highest HP X psychic damage, where X is 1 plus the number of equipment cards in play.
            Func<Card, int?> damageAmount = (Card card) => FindCardsWhere((Card c) => c.IsInPlayAndHasGameText && IsEquipment(c)).Count() + 1;
			// The fixed amount 0 is overridden by damageAmount. With 3 equipment cards in play, X
			// is 4.
			AddDealDamageAtStartOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => !c.IsVillain, TargetType.HighestHP, 0, DamageType.Psychic, false, false, 1, 1, null, damageAmount);
		}
	}
}
